/*
 * Exposes a handle's world position, parent, active state and change flag as properties, each
 * reading and writing the underlying transform or GameObject directly.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class RulerHandle : MonoBehaviour
    {
        public Vector3 Position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Transform Parent
        {
            get => transform.parent;
            set => transform.parent = value;
        }

        public bool Active
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        public bool HasChanged
        {
            // Unity sets this flag whenever the transform is modified.
            get => transform.hasChanged;
            set => transform.hasChanged = value;
        }
    }
}
