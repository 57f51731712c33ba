// Stand-in for Unity's UnityEngine.Material and Shader (plain engine replacement; no Unity code).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A shader asset: a name only. Shader.Find returns one shader object per name.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string>();

        private Shader() { }

        /// <summary>The shader of that name (made on first request; no shader is ever missing).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // An unknown name still yields a shader here, while Unity's Shader.Find returns null
            // for a name it cannot find.
            if (!s_ByName.TryGetValue(name, out var shader)) s_ByName[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Names.Count;
                s_Names.Add(name);
                s_Ids[name] = id;
            }
            return id;
        }

        internal static string IdToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "#" + id;

        /// <summary>
        /// Always true here; Unity reports false for a shader that cannot run on the current
        /// hardware.
        /// </summary>
        public bool isSupported => true;

        /// <summary>
        /// A fixed 3000 for every shader here, while Unity takes the value from the shader's Queue
        /// tag, for example 2000 for opaque geometry.
        /// </summary>
        public int renderQueue => 3000;
    }

    /// <summary>
    /// A material asset: a shader and its property values (floats, ints, colors, vectors, textures) kept by name.
    /// Unset properties read as zero (colors as white); HasProperty is true for every name (the shader is unknown).
    /// </summary>
    public class Material : Object, ICopiedByHost
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_RenderQueue = -1;
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();

        private Material() { m_Shader = Shader.Find("Sprites/Default"); }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public int renderQueue { get => m_RenderQueue < 0 && m_Shader != null ? m_Shader.renderQueue : m_RenderQueue; set => m_RenderQueue = value; }

        public string[] shaderKeywords { get => m_Keywords.ToArray(); set => m_Keywords = new HashSet<string>(value ?? new string[0]); }

        /// <summary>
        /// Always one pass here, while Unity counts the passes of the shader's active subshader.
        /// </summary>
        public int passCount => 1;

        private T Get<T>(string key, T fallback) => m_Values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public bool HasProperty(string name) => true;

        public bool HasProperty(int nameID) => true;

        public void SetFloat(string name, float value) => m_Values[name] = value;

        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);

        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) ? v is int i ? i : v is float f ? f : 0f : 0f;

        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));

        public void SetInt(string name, int value) => m_Values[name] = (float)value;

        public void SetInt(int nameID, int value) => SetInt(Shader.IdToName(nameID), value);

        public int GetInt(string name) => (int)GetFloat(name);

        public int GetInt(int nameID) => GetInt(Shader.IdToName(nameID));

        public void SetInteger(string name, int value) => m_Values[name] = value;

        public void SetInteger(int nameID, int value) => SetInteger(Shader.IdToName(nameID), value);

        public int GetInteger(string name) => m_Values.TryGetValue(name, out var v) ? v is int i ? i : v is float f ? (int)f : 0 : 0;

        public int GetInteger(int nameID) => GetInteger(Shader.IdToName(nameID));

        public void SetColor(string name, Color value) => m_Values[name] = value;

        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);

        public Color GetColor(string name) => Get(name, Color.white);

        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));

        public void SetVector(string name, Vector4 value) => m_Values[name] = value;

        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);

        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out var v) ? v is Color c ? (Vector4)c : v is Vector4 w ? w : default : default;

        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));

        public void SetTexture(string name, Texture value) => m_Values[name] = value;

        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);

        public Texture GetTexture(string name) => Get<Texture>(name, null);

        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));

        public void SetTextureOffset(string name, Vector2 value) => m_Values[name + "_ST.offset"] = value;

        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);

        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST.scale"] = value;

        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);

        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            m_Values = new Dictionary<string, object>(mat.m_Values);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        /// <summary>Blends the colors and floats of start and end into this material.</summary>
        public void Lerp(Material start, Material end, float t)
        {
            foreach (string key in start.m_Values.Keys.Union(end.m_Values.Keys).ToArray())
            {
                object a = start.m_Values.TryGetValue(key, out var va) ? va : null;
                object b = end.m_Values.TryGetValue(key, out var vb) ? vb : null;
                if (a is float fa && b is float fb) m_Values[key] = Mathf.Lerp(fa, fb, t);
                else if (a is Color ca && b is Color cb) m_Values[key] = Color.Lerp(ca, cb, t);
                else m_Values[key] = t < 0.5f ? a ?? b : b ?? a;
            }
        }

        void ICopiedByHost.CopyTo(object target, Dictionary<object, object> map)
        {
            var m = (Material)target;
            m.m_Values = new Dictionary<string, object>(m_Values);
            m.m_Keywords = new HashSet<string>(m_Keywords);
        }
    }
}
