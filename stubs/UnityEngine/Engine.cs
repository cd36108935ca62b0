// Stand-in for the Unity engine (UnityEngine): the player loop that runs the scripts (lifecycle, messages, coroutines, Invoke, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public double at; }

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<string> logs = new List<string>();
        internal static bool loading, inFixed;
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        internal static void Log(string kind, object message)
        {
            logs.Add((kind == "Log" ? "" : kind + ": ") + message);
        }

        // Methods of that name on the type and its bases (any access), most derived first, overrides once.
        internal static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return methodCache[key] = list.ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            MethodInfo[] ms = Methods(type, name);
            return ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
        }

        internal static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        // Calls a callback if the behaviour has it; a one-parameter callback gets the argument.
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Methods(mb.GetType(), name).FirstOrDefault();
            if (m != null) Run(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        static bool Fits(Type t, object value) { return value == null ? !t.IsValueType : t.IsInstanceOfType(value); }

        internal static void Send(GameObject g, string name, bool hasArg, object value)
        {
            if (!g.activeInHierarchy) return;
            bool received = false;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed) continue;
                MethodInfo[] ms = Methods(mb.GetType(), name);
                MethodInfo pick = hasArg ? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Fits(m.GetParameters()[0].ParameterType, value)) : null;
                object[] args = pick != null ? new[] { value } : null;
                pick = pick ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (pick == null && !hasArg && ms.Length > 0)
                {
                    received = true;
                    Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": calling it with no parameters but the function requires 1.");
                    continue;
                }
                if (pick == null) continue;
                received = true;
                Run(mb, pick, args);
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                foreach (GameObject d in Subtree(c.gameObject)) yield return d;
        }

        static void Wake(GameObject g)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !g.activeInHierarchy) continue;
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable"); }
                else if (mb.enabled) Call(mb, "OnEnable");
            }
        }

        internal static void WakeTree(GameObject root)
        {
            foreach (GameObject g in Subtree(root).ToList()) if (g.inScene && g.activeInHierarchy) Wake(g);
        }

        internal static void Added(Component c)
        {
            GameObject g = c.gameObject;
            if (c is MonoBehaviour mb && g.inScene && !loading && g.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was == now || !g.inScene || loading) return;
            if (now) WakeTree(g);
            else
            {
                var tree = new HashSet<GameObject>(Subtree(g));
                coroutines.ForEach(c => { if (tree.Contains(c.owner.gameObject)) c.done = true; });
            }
        }

        internal static void SetInScene(GameObject root, bool inScene)
        {
            foreach (GameObject g in Subtree(root).ToList())
            {
                g.inScene = inScene;
                if (inScene) sceneObjects.Add(g); else sceneObjects.Remove(g);
            }
            if (inScene && !loading) WakeTree(root);
        }

        internal static GameObject CloneHierarchy(GameObject src, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<Component>();
            GameObject root = CloneObject(src, null, map, made);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            foreach (Component c in made) Remap(c, map);
            place?.Invoke(root.transform);
            if (!loading) WakeTree(root);
            return root;
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.SetParentLocal(parent);
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)c.Copy();
                n.Attach(g);
                if (n is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                n.Cloned();
                g.components.Add(n);
                map[c] = n;
                made.Add(n);
            }
            foreach (Transform child in src.transform.children)
                if (!child.destroyed) CloneObject(child.gameObject, g.transform, map, made);
            return g;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object m)) f.SetValue(c, m);
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        Array copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroys.Add(new KeyValuePair<Object, double>(obj, t > 0 ? Time.timeAsDouble + t : -1));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                foreach (GameObject d in Subtree(g).ToList())
                {
                    d.destroyed = true;
                    d.components.ForEach(c => c.destroyed = true);
                    sceneObjects.Remove(d);
                }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it too, but it
                // logs an error.
                if (c is Transform) return;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = e };
            co.stack.Push(e);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                co.resumeFrame = Time.frameCount + 1;
                co.resumeTime = 0;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any other yielded value, null included, resumes on the next frame. So
                // WaitForEndOfFrame and WaitForFixedUpdate wait a whole frame here, while Unity
                // resumes them at the end of the same frame or after the next FixedUpdate.
                if (y is WaitForSeconds w) co.resumeTime = Time.timeAsDouble + w.seconds;
                else if (y is Coroutine c) co.waitFor = c;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.waitFor != null) { if (!co.waitFor.done) continue; co.waitFor = null; }
                else if (Time.frameCount < co.resumeFrame || Time.timeAsDouble < co.resumeTime - 1e-9) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (Timer t in invokes.Where(t => Time.timeAsDouble >= t.at - 1e-9).ToList())
            {
                invokes.Remove(t);
                if (t.owner.destroyed || !t.owner.gameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(t.owner.GetType(), t.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else Run(t.owner, m, m.GetParameters().Length == 1 ? new object[] { null } : null);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return sceneObjects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy; }

        static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = Behaviours().Where(mb => !mb.started && Live(mb)).ToList()).Count > 0)
                foreach (MonoBehaviour mb in pending)
                    if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
        }

        static void Each(string callback)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, callback);
        }

        internal static void Step()
        {
            Time.frameCount++;
            // Each step moves time on by a fixed 1/targetFrameRate seconds (1/60 when no rate is
            // set), scaled by timeScale, where Unity uses the real time since the last frame. For
            // example, a targetFrameRate of 30 and a timeScale of 0.5 give a frameDelta of 1/60 s
            // every step, however long the step really took.
            double dt = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.frameDelta = (float)(dt * Time.timeScale);
            Time.timeAsDouble += dt * Time.timeScale;
            Input.NextFrame();
            RunStarts();
            while (Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-9)
            {
                Time.fixedTimeAsDouble += Time.fixedDeltaTime;
                inFixed = true;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                inFixed = false;
                RunStarts();
            }
            Each("Update");
            RunCoroutines();
            RunInvokes();
            Animator.UpdateAll(Time.frameDelta);
            Each("LateUpdate");
            foreach (var d in destroys.Where(d => d.Value <= Time.timeAsDouble + 1e-9).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            Renderer.UpdateVisibility();
            SceneManagement.SceneManager.LoadPending();
        }

        internal static void Clear()
        {
            foreach (GameObject g in sceneObjects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            sceneObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics.Clear();
        }
    }
}
