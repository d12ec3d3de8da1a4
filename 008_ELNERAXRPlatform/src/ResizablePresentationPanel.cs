/*
 * Changes this panel's width as the ExpandablePanel moves, keeping the height. The original size
 * is captured at Start.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRPlatform {
    public class ResizablePresentationPanel : MonoBehaviour {
        [SerializeField]
        private ExpandablePanel _expandablePanel;

        private RectTransform _rectTransform;

        private Vector2 _originalSize;
        
        public void Start() {
            _expandablePanel.OnMove += OnPanelMove;

            _rectTransform = (RectTransform)transform;
            
            _originalSize = _rectTransform.sizeDelta;
        }

        private void OnPanelMove(Vector2 pos) {
            // Both branches reduce to original width minus pos.x: an original width of 800 and
            // pos.x of 200 give 600 whether open or closed.
            float startPos = _expandablePanel.IsOpen ? -pos.x : _originalSize.x / 2 - pos.x;
            float startSize = _expandablePanel.IsOpen ? _originalSize.x : _originalSize.x / 2;
            
            var posNew = _rectTransform.sizeDelta;
            posNew = new Vector2(startSize + startPos, posNew.y);
            
            _rectTransform.sizeDelta = posNew;
        }
    }
}
