/*
 * Tooltip that shows an outline while its conditions hold. On activation the outline moves under
 * the configured parent and is enabled; on deactivation it moves back under this object and is
 * disabled. The outline starts disabled.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class OutlineTooltip : TooltipManager
    {
        [SerializeField]
        private OutlineGroup _outline;
        [SerializeField]
        private Transform    _parent;

        public OutlineGroup Outline
        {
            get => _outline;
            set => _outline = value;
        }
        
        public Transform Parent
        {
            get => _parent;
            set => _parent = value;
        }
        
        
        private void Awake() => _outline.enabled = false;

        protected override void OnActivate()
        {
            SetParent(_parent);
            _outline.enabled = true;
        }
        
        protected override void OnDeactivate()
        {
            SetParent(transform);
            _outline.enabled = false;
        }

        /// <summary>
        /// Re-parents the outline and then calls Zero on its transform.
        /// </summary>
        private void SetParent(Transform parent)
        {
            _outline.transform.SetParent(parent);
            _outline.transform.Zero();
        }
    }
}
