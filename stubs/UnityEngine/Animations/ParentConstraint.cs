// Stand-in for UnityEngine.Animations.ParentConstraint: after each frame's updates, an active
// constraint moves its object with its first weighted source, as a child of it would move: at the
// source's translation offset (on the axes asked for) and rotation offset. It is a MonoBehaviour
// here so that the stand-in player loop runs its LateUpdate.
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    [System.Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4,
        XYZ = X | Y | Z,
    }

    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public partial class ParentConstraint : MonoBehaviour
    {
        private readonly List<ConstraintSource> _sources = new List<ConstraintSource>();
        private readonly List<Vector3> _translationOffsets = new List<Vector3>();
        private readonly List<Vector3> _rotationOffsets = new List<Vector3>();

        public bool constraintActive { get; set; }
        public Axis translationAxis { get; set; } = Axis.XYZ;
        public int sourceCount => _sources.Count;

        public int AddSource(ConstraintSource source)
        {
            _sources.Add(source);
            _translationOffsets.Add(Vector3.zero);
            _rotationOffsets.Add(Vector3.zero);
            return _sources.Count - 1;
        }

        public void SetSource(int index, ConstraintSource source) => _sources[index] = source;

        public Vector3 GetTranslationOffset(int index) => _translationOffsets[index];
        public void SetTranslationOffset(int index, Vector3 offset) => _translationOffsets[index] = offset;
        public Vector3 GetRotationOffset(int index) => _rotationOffsets[index];
        public void SetRotationOffset(int index, Vector3 offset) => _rotationOffsets[index] = offset;

        private void LateUpdate()
        {
            if (!constraintActive)
            {
                return;
            }

            for (var i = 0; i < _sources.Count; i++)
            {
                var source = _sources[i].sourceTransform;
                if (source == null || _sources[i].weight <= 0f)
                {
                    continue;
                }

                var position = source.TransformPoint(_translationOffsets[i]);
                var current = transform.position;
                transform.position = new Vector3(
                    (translationAxis & Axis.X) != 0 ? position.x : current.x,
                    (translationAxis & Axis.Y) != 0 ? position.y : current.y,
                    (translationAxis & Axis.Z) != 0 ? position.z : current.z);
                transform.rotation = source.rotation * Quaternion.Euler(_rotationOffsets[i]);
                return;
            }
        }
    }
}
