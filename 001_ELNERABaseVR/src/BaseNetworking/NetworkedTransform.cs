using UnityEngine;

namespace ELNERA.BaseNetworking
{
    /// <summary>
    /// Replicates its object's transform from the owner to the other clients, which follow it
    /// Interpolation seconds behind. Sync is switched off while something else (a hand, a
    /// connection) places the object on every client.
    /// </summary>
    public class NetworkedTransform : NetworkedBehaviour
    {
        [SerializeField] private float _interpolation = 0.1f;
        [SerializeField] private bool _syncEnabled = true;

        /// <summary>Seconds that remote copies stay behind the owner.</summary>
        public float Interpolation => _interpolation;

        /// <summary>The owner shares the local pose; while sync is on, the others follow it.</summary>
        protected override void Awake()
        {
            base.Awake();
            SyncInterpolatable(new SplineInterpolation<Vector3>(() => transform.localPosition,
                position => { if (_syncEnabled) transform.localPosition = position; }, Vector3.Lerp, _interpolation));
            SyncInterpolatable(new SplineInterpolation<Quaternion>(() => transform.localRotation,
                rotation => { if (_syncEnabled) transform.localRotation = rotation; }, Quaternion.Slerp, _interpolation));
        }

        public bool IsSyncEnabled() => _syncEnabled;

        public void EnableSync() => _syncEnabled = true;

        public void DisableSync() => _syncEnabled = false;
    }
}
