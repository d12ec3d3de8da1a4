/*
 * Moves UI focus forward when Tab is pressed. Each frame it takes the selected object, looks for
 * its right neighbour, falls back to the one below and selects it. An input field also gets a
 * pointer click so it begins editing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class TabNavigation : MonoBehaviour
    {
        private EventSystem _system;

        public enum NavDirection
        {
            Right,
            Down,
            Auto
        }
        
        private void Start()
        {
            // Cached once, so Update assumes an EventSystem existed when Start ran.
            _system = EventSystem.current;
        }

        private void Update()
        {
            // This is checked before the key so the GetComponent below never runs on a null
            // object, and with nothing selected Tab does nothing.
            if (_system.currentSelectedGameObject == null) return;
            
            if (!Input.GetKeyDown(KeyCode.Tab))
            {
                return;
            }
            
            Selectable selectable = _system.currentSelectedGameObject.GetComponent<Selectable>();
            if (selectable == null)
            {
                return;
            }

            Selectable nextSelectable = null;
            
            // Right is tried before down, so a row is walked first; with neither neighbour the
            // selection stays where it is.
            nextSelectable = selectable.FindSelectableOnRight();
            if (nextSelectable == null)
            {
                nextSelectable = selectable.FindSelectableOnDown();
            }

            if (nextSelectable != null)
            {
                var pointer = new PointerEventData(EventSystem.current);
                // A click is sent to an input field before the selection moves, so it starts
                // editing.
                if (nextSelectable is TMP_InputField)
                {
                    ExecuteEvents.Execute(nextSelectable.gameObject, pointer, ExecuteEvents.pointerClickHandler);
                }
                
                _system.SetSelectedGameObject(nextSelectable.gameObject);
            }
        }
    }
}
