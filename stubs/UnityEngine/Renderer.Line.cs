// Stand-in for UnityEngine.LineRenderer: the line's points, width and facing, kept as set (nothing is drawn).
namespace UnityEngine
{
    public enum LineAlignment { View, TransformZ }

    public partial class LineRenderer
    {
        public int positionCount
        {
            get => _positions.Count;
            set
            {
                while (_positions.Count < value) _positions.Add(Vector3.zero);
                if (_positions.Count > value) _positions.RemoveRange(value, _positions.Count - value);
            }
        }

        public bool useWorldSpace { get; set; } = true;
        public LineAlignment alignment { get; set; }
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f));

        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < _positions.Count; i++) _positions[i] = positions[i];
        }
    }
}
