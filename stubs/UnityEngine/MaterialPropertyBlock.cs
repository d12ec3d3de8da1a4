// Stand-in for MaterialPropertyBlock and the renderer's per-object property block: the values are
// kept by property id (Shader.PropertyToID) and a renderer keeps a copy of the block it is given;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public bool isEmpty => _values.Count == 0;
        public void Clear() => _values.Clear();

        public void SetColor(int id, Color value) => _values[id] = value;
        public void SetFloat(int id, float value) => _values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => _values.TryGetValue(id, out var v) && v is Color c ? c : default;
        public float GetFloat(int id) => _values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            foreach (var pair in other._values) _values[pair.Key] = pair.Value;
        }
    }

    public partial class Renderer
    {
        private readonly MaterialPropertyBlock _propertyBlock = new MaterialPropertyBlock();

        public bool HasPropertyBlock() => !_propertyBlock.isEmpty;
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_propertyBlock);
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) _propertyBlock.Clear();
            else _propertyBlock.CopyFrom(properties);
        }
    }
}
