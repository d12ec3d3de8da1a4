/*
 * Holds the buttons that RadioButton.SetGroup registers and, when one is selected, deselects the
 * rest, passing raiseEvents on so their OnDeselected fires only if the selection's events did.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Keeps at most one of its buttons selected.
    /// </summary>
    public class RadioGroup : MonoBehaviour
    {
        private readonly List<RadioButton> _buttons = new List<RadioButton>();

        internal void Register(RadioButton button)
        {
            // Registering a button twice leaves a single entry.
            if (!_buttons.Contains(button))
                _buttons.Add(button);
        }

        internal void Unregister(RadioButton button)
        {
            _buttons.Remove(button);
        }

        internal void ButtonSelected(RadioButton selected, bool raiseEvents)
        {
            // The copy lets a deselection handler change the group's buttons without breaking this
            // loop.
            foreach (var button in _buttons.ToArray())
            {
                if (button != selected)
                    button.SetSelected(false, raiseEvents);
            }
        }
    }
}
