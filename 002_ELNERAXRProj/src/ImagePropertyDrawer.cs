/*
 * Displays a sprite supplied by an ImageProperty for the first selected instance, and redraws
 * whenever the property raises OnUpdate. The subscription is made in OnActivate and removed in
 * Dispose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class ImagePropertyDrawer : InspectorPropertyDrawerBase
    {
        [SerializeField] private Image _image;
        
        private ImageProperty _imageProp;

        private void Awake()
        {
            _image.preserveAspect = true;
        }

        public override bool CanHandle(InspectorProperty inspectorProperty) => inspectorProperty is ImageProperty;

        public override void LoadProperty(InspectorProperty property)
        {
            base.LoadProperty(property);
            _imageProp = (ImageProperty)property;
        }

        public override void OnActivate(object[] instances)
        {
            base.OnActivate(instances);
            // LoadProperty must run first, since this dereferences _imageProp.
            _imageProp.OnUpdate += UpdateImage;
            UpdateImage();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Dispose may run on a drawer that never loaded a property, so the unsubscription is
            // guarded.
            if (_imageProp != null)
            {
                _imageProp.OnUpdate -= UpdateImage;
            }
        }

        /// <summary>
        /// Only Instances[0] is shown, even when several instances are selected.
        /// </summary>
        public void UpdateImage() => _image.sprite = _imageProp.GetImage(Instances[0]);
    }
}
