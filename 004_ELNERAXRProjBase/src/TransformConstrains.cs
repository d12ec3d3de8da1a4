/*
 * Stores position and rotation constraint settings for an object with an AxisTransform and makes
 * sure PositionLimits and RotationLimits components exist beside it. Awake subscribes to the
 * transform's OnUpdateWorld event and refreshes once. Each refresh zeroes the transform so both
 * limit components set their defaults, then puts the pose back. OnDestroy unsubscribes and removes
 * both limit components.
 */
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProjBase
{
    [XRAddComponentMenu(typeof(AxisTransform))]
    [ExecuteInEditMode]
    public class TransformConstrains : XRComponent
    {
        private PositionLimits _posLimits;
        private RotationLimits _rotLimits;

        [SerializeField] private ConstrainData _positionConstrainData = new ConstrainData();
        [SerializeField] private ConstrainData _rotationConstrainData = new ConstrainData();

        public ConstrainData PositionConstrainData { get => _positionConstrainData; set => _positionConstrainData = value; }
        public ConstrainData RotationConstrainData { get => _rotationConstrainData; set => _rotationConstrainData = value; }

        public AxisTransform Transform { get; private set; }

        private void Awake()
        {
            _posLimits = gameObject.GetOrCreateComponent<PositionLimits>();
            _rotLimits = gameObject.GetOrCreateComponent<RotationLimits>();
            Transform = GetComponent<AxisTransform>();
            Transform.OnUpdateWorld.AddListener(UpdateWorld);
            UpdateWorld();
        }

        private void OnDestroy()
        {
            if (Transform != null)
                Transform.OnUpdateWorld.RemoveListener(UpdateWorld);

            if (_posLimits != null)
                DestroyLimit(_posLimits);

            if (_rotLimits != null)
                DestroyLimit(_rotLimits);
        }

        /// <summary>
        /// Destroy is meant for play mode; with ExecuteInEditMode this also runs in the editor,
        /// where DestroyImmediate is used instead.
        /// </summary>
        private static void DestroyLimit(Component limit)
        {
            if (Application.isPlaying)
                Destroy(limit);
            else
                DestroyImmediate(limit);
        }

        /// <summary>
        /// Any type other than POSITION yields the rotation data.
        /// </summary>
        public ConstrainData GetConstrain(ConstrainType type)
        {
            if (type == ConstrainType.POSITION)
                return PositionConstrainData;
            
            return RotationConstrainData;
        }

        public bool IsConstrained()
        {
            return PositionConstrainData.HasConstrain() || RotationConstrainData.HasConstrain();
        }

        private void UpdateWorld()
        {
            // The local pose is saved first because Zero clears it.
            var pos = Transform.LocalPosition;
            var rot = Transform.LocalRotation;
            Transform.Zero(false);
            // Both limits set their defaults while the transform is zeroed, before the saved pose
            // is restored.
            _posLimits.SetDefaultTransformation();
            _rotLimits.SetDefaultTransformation();
            Transform.LocalPosition = pos;
            Transform.LocalRotation = rot;
        }
    }
}
