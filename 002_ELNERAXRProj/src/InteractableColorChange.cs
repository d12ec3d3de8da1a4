/*
 * Tints this object's Graphic to follow whether a target Selectable is interactable. Awake stores
 * the graphic's starting color as the enabled color, and Update polls the target every frame,
 * recoloring only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Graphic))]
    public class InteractableColorChange : MonoBehaviour
    {
        [SerializeField] private Selectable _target;
        [SerializeField] private Color _disabledColor;
        
        private Graphic _graphic;
        private Color _defaultColor;
        /// <summary>
        /// Starts false, so Awake paints the disabled color and the first Update that finds the
        /// target interactable switches to the default color.
        /// </summary>
        private bool _isInteractable;

        private void Awake()
        {
            _graphic = GetComponent<Graphic>();
            _defaultColor = _graphic.color;
            UpdateColor();
        }

        private void Update()
        {
            bool isInteractable = _target.IsInteractable();

            if (isInteractable != _isInteractable)
            {
                _isInteractable = isInteractable;
                UpdateColor();
            }
        }

        private void UpdateColor()
        {
            _graphic.color = _isInteractable ? _defaultColor : _disabledColor;
        }
    }
}
