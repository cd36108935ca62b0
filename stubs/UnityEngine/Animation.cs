// Stand-in for the Unity engine (UnityEngine): Animator with typed parameters and a plain controller given by the host, AudioSource, AudioClip, ParticleSystem.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public float speed = 1;
        // Host side: the plain controller the game's missing controller asset stands for.
        public AnimatorController controller;
        internal string state, pending;
        internal float time, pendingTime;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        /// <summary>
        /// Reading a parameter that was never set gives false, or 0 from GetInteger and GetFloat,
        /// with no message, and a set creates the parameter; Unity logs a warning that the
        /// parameter does not exist.
        /// </summary>
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        /// <summary>
        /// The layer argument is ignored in this stub, while Unity uses it to pick the layer that
        /// plays the state. As in Unity, the new state shows only after the next animator update.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string current = pending ?? state;
            if (current == stateName && float.IsNegativeInfinity(normalizedTime)) return;
            pending = stateName;
            pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * Length(stateName);
        }

        /// <summary>
        /// The layerIndex is ignored here, and only fullPathHash is filled. Unity's struct also
        /// gives the state's normalized time, length and other fields, which this one lacks.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s = state ?? controller?.entry ?? "";
            return new AnimatorStateInfo { fullPathHash = StringToHash("BaseLayer." + s) };
        }

        float Length(string s) { return controller != null && controller.states.TryGetValue(s, out AnimatorController.State st) ? st.length : 0; }

        internal override void Cloned()
        {
            bools = new Dictionary<string, bool>(bools);
            ints = new Dictionary<string, int>(ints);
            floats = new Dictionary<string, float>(floats);
        }

        bool Holds(string param, object value)
        {
            if (value is bool b) return GetBool(param) == b;
            if (value is int i) return GetInteger(param) == i;
            return GetFloat(param) == (float)value;
        }

        void Enter(string s, float t) { state = s; time = t; Fire(-1, t); }

        // Sends the clip events between two times of the current state, as the clip would; a state with no next state loops its clip, so its events come again each loop.
        void Fire(float from, float to)
        {
            if (controller == null || !controller.states.TryGetValue(state, out AnimatorController.State st)) return;
            float loop = st.next == null ? st.length : 0;
            foreach (AnimatorController.Event e in st.events.ToList())
            {
                float t = e.time;
                if (loop > 0 && from > t) t += Mathf.Floor((from - t) / loop + 1) * loop;
                for (; t <= to; t += loop)
                {
                    if (t > from && (e.param == null || Holds(e.param, e.value)) && gameObject.activeInHierarchy)
                    {
                        if (e.arg == null) gameObject.SendMessage(e.method); else gameObject.SendMessage(e.method, e.arg);
                    }
                    if (loop <= 0) break;
                }
            }
        }

        void Advance(float dt)
        {
            if (state == null) { if (controller == null && pending == null) return; Enter(pending ?? controller.entry, pendingTime); pending = null; return; }
            if (pending != null) { string p = pending; pending = null; Enter(p, pendingTime); return; }
            if (controller == null) return;
            float before = time;
            time += dt * speed;
            Fire(before, time);
            // A transition switches the state at once, with no blend time or exit time, unlike
            // Unity's default transitions, which blend over a duration.
            AnimatorController.Transition tr = controller.transitions.FirstOrDefault(x => (x.from == null || x.from == state) && x.to != state && Holds(x.param, x.value));
            if (tr != null) { Enter(tr.to, 0); return; }
            if (controller.states.TryGetValue(state, out AnimatorController.State st) && st.next != null && time >= st.length) Enter(st.next, 0);
        }

        internal static void UpdateAll(float dt)
        {
            foreach (Animator a in Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animator>().ToList())
                if (a.enabled && !a.destroyed) a.Advance(dt);
        }
    }

    // Host side: the states, transitions and clip events of a controller, as plain data.
    public class AnimatorController
    {
        public class State { public float length = 1; public string next; public List<Event> events = new List<Event>(); }
        public class Event { public float time; public string method; public object arg; public string param; public object value; }
        public class Transition { public string from, to, param; public object value; }

        public string entry;
        public Dictionary<string, State> states = new Dictionary<string, State>();
        public List<Transition> transitions = new List<Transition>();
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float _volume = 1;
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        /// <summary>
        /// Play and Stop only flip isPlaying, and no sound is made. Unlike Unity, isPlaying stays
        /// true after the clip would have ended, until Stop is called.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant { get { return constantMax; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public float radius { get { return ps.radius; } set { ps.radius = value; } }
            public SkinnedMeshRenderer skinnedMeshRenderer { get { return ps.skinnedMeshRenderer; } set { ps.skinnedMeshRenderer = value; } }
        }

        internal bool emissionEnabled = true;
        internal MinMaxCurve rateOverTime = 10, startSize = 1, startLifetime = 5, startSpeed = 5;
        internal float radius = 1;
        internal SkinnedMeshRenderer skinnedMeshRenderer;

        public bool isPlaying { get; private set; }
        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public MainModule main { get { return new MainModule { ps = this }; } }
        public ShapeModule shape { get { return new ShapeModule { ps = this }; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Emit does nothing in this stub, while Unity emits that many particles at once.
        /// </summary>
        public void Emit(int count) { }
    }
}
