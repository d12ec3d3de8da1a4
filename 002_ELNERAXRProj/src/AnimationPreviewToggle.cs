/*
 * Watches the sibling Toggle every frame and, when its on state changes, swaps the toggle's normal
 * color between the selected and normal colors; Awake records the starting state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(Toggle))]
    public class AnimationPreviewToggle : MonoBehaviour
    {
        [SerializeField] private Color _normalColor = Color.green;
        [SerializeField] private Color _selectedColor = Color.red;

        private Toggle _toggle;
        private bool _isOn;

        
        private void Awake()
        {
            _toggle = GetComponent<Toggle>();

            _isOn = _toggle.isOn;
        }
        
        private void Update()
        {
            if (_toggle.isOn != _isOn)
            {
                _isOn = _toggle.isOn;
                // ColorBlock is a struct, so it is copied, edited and assigned back.
                var colors = _toggle.colors;
                colors.normalColor = _isOn ? _selectedColor : _normalColor;
                _toggle.colors = colors;
            }
        }
    }
}
