// Stand-in for the Unity engine (UnityEngine): renderers, materials, camera and screen, kept as plain data (nothing is drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0); }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 mainTextureScale { get { return scales.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.one; } set { scales["_MainTex"] = value; } }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (string k in start.colors.Keys.Union(end.colors.Keys)) colors[k] = Color.Lerp(start.GetColor(k), end.GetColor(k), t);
            foreach (string k in start.floats.Keys.Union(end.floats.Keys)) floats[k] = Mathf.Lerp(start.GetFloat(k), end.GetFloat(k), t);
        }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material _material;
        bool instanced;
        internal bool wasVisible;
        public Material sharedMaterial { get { return _material; } set { _material = value; instanced = false; } }

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public Material material
        {
            get
            {
                if (!instanced) { _material = _material == null ? new Material() : new Material(_material) { name = _material.name + " (Instance)" }; instanced = true; }
                return _material;
            }
            set { _material = value; instanced = false; }
        }

        /// <summary>
        /// Unity takes renderer bounds from the mesh or sprite. This stub returns a box sized by
        /// the transform's absolute lossy scale, centred on its position.
        /// </summary>
        public Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!_enabled || destroyed || !gameObject.activeInHierarchy || cam == null) return false;
                Vector3 p = cam.WorldToScreenPoint(transform.position);
                // Unity counts a renderer visible when any camera, the scene view included, may
                // see its bounds. This stub checks only the transform's pivot against Camera.main.
                return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height && p.z >= 0;
            }
        }

        internal override void Cloned() { instanced = false; wasVisible = false; }

        internal static void UpdateVisibility()
        {
            foreach (Renderer r in Engine.sceneObjects.SelectMany(g => g.components).OfType<Renderer>().ToList())
            {
                bool v = r.isVisible;
                if (v == r.wasVisible) continue;
                r.wasVisible = v;
                if (!r.gameObject.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in r.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.enabled && mb.awoken) Engine.Call(mb, v ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public bool useWorldSpace = true;
        public float widthMultiplier = 1;
        public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, value); } }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index) { return positions[index]; }
        internal override void Cloned() { base.Cloned(); positions = (Vector3[])positions.Clone(); }
    }

    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Light : Behaviour { public float intensity = 1; }
    public class Cloth : Component { }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int cullingMask = ~0;

        public static Camera main
        {
            get { return Engine.sceneObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

        /// <summary>
        /// The projection is always orthographic, even when orthographic is false, unlike a Unity
        /// perspective camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float vx = l.x / (2 * orthographicSize * aspect) + 0.5f, vy = l.y / (2 * orthographicSize) + 0.5f;
            return new Vector3((rect.x + vx * rect.width) * Screen.width, (rect.y + vy * rect.height) * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x / Screen.width - rect.x) / rect.width, vy = (position.y / Screen.height - rect.y) / rect.height;
            var l = new Vector3((vx - 0.5f) * 2 * orthographicSize * aspect, (vy - 0.5f) * 2 * orthographicSize, position.z);
            return transform.position + transform.rotation * l;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable numbers here. In Unity, Screen.width and height are read-only
        /// and report the real window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 800;
    }

    public static class QualitySettings { public static int antiAliasing; }
    public static class Application { public static int targetFrameRate = -1; }
    public static class Cursor { public static bool visible = true; }
}
