// Stand-in for UnityEngine.Material and Shader: a material keeps its shader, property values and
// enabled keywords (nothing is drawn); Shader.PropertyToID gives each property name one id.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly List<string> Names = new List<string>();
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out var id))
                {
                    id = Names.Count;
                    Names.Add(name);
                    Ids.Add(name, id);
                }
                return id;
            }
        }

        internal static string IDToName(int id) { lock (Ids) return Names[id]; }

        /// <summary>Shaders are not compiled here, so every name finds a shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (!Found.TryGetValue(name, out var shader) || shader == null)
                Found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public partial class Material : Object
    {
        // Lists, not dictionaries, so that Instantiate gives the copy lists of its own.
        private readonly List<int> _ids = new List<int>();
        private readonly List<object> _objects = new List<object>();
        private readonly List<string> _keywords = new List<string>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public string[] shaderKeywords
        {
            get => _keywords.ToArray();
            set { _keywords.Clear(); _keywords.AddRange(value.Distinct()); }
        }

        public void EnableKeyword(string keyword) { if (!_keywords.Contains(keyword)) _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// True only once a value has been set on the material in this stub; Unity's HasProperty is
        /// also true for any property the shader declares, set or not.
        /// </summary>
        public bool HasProperty(int id) => _ids.Contains(id);

        private object Value(int id) { var i = _ids.IndexOf(id); return i < 0 ? null : _objects[i]; }

        private void Set(int id, object value)
        {
            var i = _ids.IndexOf(id);
            if (i < 0) { _ids.Add(id); _objects.Add(value); }
            else _objects[i] = value;
        }

        private T Get<T>(int id) => Value(id) is T t ? t : default;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => Set(id, value);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => Value(id) is Color c ? (Vector4)c : Get<Vector4>(id);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => Set(id, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => Value(id) is Vector4 v ? (Color)v : Get<Color>(id);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => Set(id, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => Get<Texture>(id);

        private readonly List<string> _tagNames = new List<string>();
        private readonly List<string> _tagValues = new List<string>();

        public void SetOverrideTag(string tag, string val)
        {
            var i = _tagNames.IndexOf(tag);
            if (i < 0) { _tagNames.Add(tag); _tagValues.Add(val); }
            else _tagValues[i] = val;
        }

        /// <summary>
        /// searchFallbacks is ignored and only tags given through SetOverrideTag are found in this
        /// stub, unlike Unity, which also reads the tags declared by the shader.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "")
        {
            var i = _tagNames.IndexOf(tag);
            return i < 0 ? defaultValue : _tagValues[i];
        }

        /// <summary>Texture offsets are kept as the property's "_ST" vector (scale xy, offset zw), as shaders read them.</summary>
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int id, Vector2 value)
        {
            var st = TextureST(id);
            SetVector(Shader.PropertyToID(Shader.IDToName(id) + "_ST"), new Vector4(st.x, st.y, value.x, value.y));
        }

        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int id) { var st = TextureST(id); return new Vector2(st.z, st.w); }

        private Vector4 TextureST(int id)
        {
            var stId = Shader.PropertyToID(Shader.IDToName(id) + "_ST");
            return HasProperty(stId) ? GetVector(stId) : new Vector4(1, 1, 0, 0);
        }

        /// <summary>Nothing is drawn, so there is no pass to set up; the pass counts as ready.</summary>
        public bool SetPass(int pass) => true;

        public void CopyPropertiesFromMaterial(Material source)
        {
            for (int i = 0; i < source._ids.Count; i++) Set(source._ids[i], source._objects[i]);
            _keywords.Clear();
            _keywords.AddRange(source._keywords);
        }
    }
}
