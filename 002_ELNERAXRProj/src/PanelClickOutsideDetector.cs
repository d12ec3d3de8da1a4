/*
 * Raises OnClickOutside whenever the left mouse button is pressed at a screen point outside
 * RootPanel, checked once per frame in Update.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    public class PanelClickOutsideDetector : MonoBehaviour
    {
        public RectTransform RootPanel;

        [Space]
        [SerializeField]
        private UnityEvent _onClickOutside = new UnityEvent();

        private Camera _eventCamera;

        public UnityEvent OnClickOutside => _onClickOutside;

        /// <summary>
        /// The canvas's worldCamera is read once here and passed to the hit test; if no parent
        /// canvas is found, the camera stays null and an error is logged.
        /// </summary>
        private void Start()
        {
            var myCanvas = this.GetComponentInParent<Canvas>();
            if (myCanvas != null)
            {
                _eventCamera = myCanvas.worldCamera;
            }
            else
            {
                Debug.LogError("Unable to find canvas event camera");
            }
        }

        private void Update()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            var mousePos = Input.mousePosition;

            if (!RectTransformUtility.RectangleContainsScreenPoint(RootPanel, mousePos, _eventCamera))
            {
                _onClickOutside.Invoke();
            }
        }

        /// <summary>
        /// Editor reset defaults RootPanel to this object's own RectTransform.
        /// </summary>
        private void Reset()
        {
            RootPanel = GetComponent<RectTransform>();
        }
    }
}
