using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>A feature of an object (a shader keyword, a fade) switched on and off through IsActive.</summary>
    public abstract class BaseFeatureActivation : MonoBehaviour
    {
        [SerializeField] private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                SetActive(value);
            }
        }

        protected virtual void Awake() { }

        protected abstract void SetActive(bool active);
    }
}
