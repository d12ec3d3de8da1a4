using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A slider that tells when the user takes hold of it (onBeginEdit) and lets go of it (onEndEdit) and whether the user is holding it.
    /// </summary>
    public class UISlider : Slider, IPointerDownHandler, IPointerUpHandler
    {
        private bool _held;

        public SliderEvent onBeginEdit { get; } = new SliderEvent();

        public SliderEvent onEndEdit { get; } = new SliderEvent();

        public bool IsSelected() => _held;

        public void SetValue(float input, bool notify)
        {
            if (notify)
            {
                value = input;
            }
            else
            {
                SetValueWithoutNotify(input);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _held = true;
            onBeginEdit.Invoke(value);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _held = false;
            onEndEdit.Invoke(value);
        }
    }
}
