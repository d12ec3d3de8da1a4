using ELNERA.BaseNetworking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Photon.Pun;
using UnityEngine.Serialization;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Media item that is picked through a RadioButton on the same GameObject.
    /// </summary>
    public class MediaThumbnail : MediaItem
    {
        private RadioButton _radioButton;
        public RadioButton RadioBtn
        {
            get
            {
                // Lets the RadioButton be used before Awake has run on this object.
                Initialize();
                return _radioButton;
            }
            set => _radioButton = value;
        }

        public UnityEvent OnSelected => RadioBtn.OnSelected;
        public UnityEvent OnDeselected => RadioBtn.OnDeselected;

        /// <summary>
        /// UI initalization is done on Awake and not on start to allow listeners
        /// from other components to be properly attached even before Start is called.
        /// </summary>
        private void Awake()
        {
            Initialize();
            OnSelected.AddListener(StopUpdatingThumbnail);
            OnDeselected.AddListener(StopUpdatingThumbnail);
        }

        protected bool Initilized;
        /// <summary>
        /// Runs once only; Awake and RadioBtn both call it.
        /// </summary>
        public virtual void Initialize()
        {
            if(Initilized)
                return;
            RadioBtn = GetComponent<RadioButton>();
            
            Initilized = true;
        }
    }
}
