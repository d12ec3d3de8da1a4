/*
 * Holds per-object context menu entries. On a right-button pointer up it hides the shared panel,
 * adds each registered entry whose validator passes, and opens the panel at the press position.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRPlatform {
    public class ContextMenuTrigger : MonoBehaviour, IPointerUpHandler {
        private readonly List<ContextMenuItem> _infos = new List<ContextMenuItem>();
        
        public void RegisterInfo(string id, System.Action callback, Sprite icon = null) {
            _infos.Add(new ContextMenuItem {Id = id, Callback = callback, Icon = icon});
        }
        
        public void OnPointerUp(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Right) {
                ContextMenuPanel.Instance.Hide();
                
                foreach (var item in _infos) {
                    // An entry without a ValidateFunction is always added.
                    if (item.ValidateFunction?.Invoke() ?? true) {
                        ContextMenuPanel.Instance.AddNewItem(item);
                    }
                }
                
                ContextMenuPanel.Instance.Show(eventData.pressPosition);
            }
        }
    }
}
