using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Gives a saved object its id, and carries what the object itself needs to be rebuilt: its name,
    /// its parent and its local pose. Parent and pose are applied in OnDeserializationComplete, once
    /// every object of the tree exists and references are resolved.
    /// </summary>
    [DisallowMultipleComponent]
    public class SerializationObject : XRComponent, IPropertiesSerializationCallbacks
    {
        [SerializeField, IgnoreField] private string _guid;
        [SerializeField, IgnoreField] private SerializationInstanceData _instanceData;

        private SerializationObject _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        private bool _pendingApply;

        /// <summary>
        /// Created on first use, so an object gets its id when it is first asked for.
        /// </summary>
        [SerializeProperty]
        public string Guid
        {
            get
            {
                if (string.IsNullOrEmpty(_guid))
                {
                    _guid = NewGuid();
                }

                return _guid;
            }
            set => _guid = value;
        }

        [SerializeProperty]
        public string Name
        {
            get => name;
            set => name = value;
        }

        [SerializeProperty]
        public SerializationObject Parent
        {
            get => _parent;
            set => _parent = value;
        }

        [SerializeProperty]
        public Vector3 LocalPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        [SerializeProperty]
        public Quaternion LocalRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        [SerializeProperty]
        public Vector3 LocalScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public static string NewGuid()
        {
            return System.Guid.NewGuid().ToString();
        }

        public bool IsInstance(out SerializationInstanceData data)
        {
            data = _instanceData;
            return _instanceData.PrefabInstance != null && _instanceData.Reference != null;
        }

        /// <summary>
        /// Links this node of a prefab instance to the template node it was cloned from, and takes its
        /// present pose, so the changes applied later start from the clone's own values.
        /// </summary>
        public void InitializeInstance(SerializationPrefabInstance instance, SerializationObject reference)
        {
            _instanceData = new SerializationInstanceData { PrefabInstance = instance, Reference = reference };
            CaptureHierarchy();
        }

        public void BeforeSerialize()
        {
            CaptureHierarchy();
        }

        public void AfterDeserialize()
        {
            _pendingApply = true;
        }

        /// <summary>
        /// Puts a deserialized object under its saved parent with its saved local pose. An object that
        /// received no data keeps its place.
        /// </summary>
        public void OnDeserializationComplete()
        {
            if (!_pendingApply)
            {
                return;
            }

            _pendingApply = false;
            if (_parent != null)
            {
                transform.SetParent(_parent.transform, false);
            }

            transform.localPosition = _localPosition;
            transform.localRotation = _localRotation;
            transform.localScale = _localScale;
        }

        private void CaptureHierarchy()
        {
            var parent = transform.parent;
            _parent = parent != null ? parent.GetComponent<SerializationObject>() : null;
            _localPosition = transform.localPosition;
            _localRotation = transform.localRotation;
            _localScale = transform.localScale;
        }
    }
}
