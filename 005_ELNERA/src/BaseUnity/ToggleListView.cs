/*
 * List view whose rows can be selected. Each row the view sets up starts deselected and reports
 * changes through SelectionChanged, which re-raises them as OnItemSelected. With Multiple off,
 * rows join Group, and SetSelected clears the other rows before selecting one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELNERA.BaseUnity {
    public class ToggleListView<TId, TData, TItem, TSelectable, TGroup> : UIListView<TId, TData, TItem>
        where TItem : ToggleListItem<TId, TData, TSelectable, TGroup> {
        public TGroup Group;
        public bool   Multiple = true;

        public event Action<TId, bool> OnItemSelected;

        #region Public Methods

        public List<TId> GetSelectionList() {
            // Includes inactive rows, unlike SelectedCount and GetFirstSelected, which skip rows
            // not active in the hierarchy.
            return Items.Values.Where(i => i.Selected).Select(i => i.Info.Id).ToList();
        }
        #endregion
        protected override void ItemSetup(TItem item, TId id, TData data) {
            base.ItemSetup(item, id, data);
            item.Selected = false;
            item.SetSelectionListener(SelectionChanged);
            if (!Multiple) {
                item.SetGroup(Group);
            }
        }
        public int SelectedCount() {
            int totalSelected = 0;

            foreach (TItem item in Items.Values) {
                if (item.Selected && item.gameObject.activeInHierarchy) {
                    totalSelected++;
                }
            }
            
            return totalSelected;
        }

        public TId GetFirstSelected() {
            if (!GetFirstSelected(out TId id)) {
                return default;
            }
            
            return id;
        }

        /// <summary>
        /// Returns the first match in Items.Values enumeration order; if none is selected, it
        /// returns false and sets id to default.
        /// </summary>
        public bool GetFirstSelected(out TId id) {

            foreach (TItem item in Items.Values) {
                if (item.Selected && item.gameObject.activeInHierarchy) {
                    id = item.Info.Id;
                    return true;
                }
            }

            id = default;
            return false;
        }


        public void SelectNone() {
            Select(false);
        }

        public void SetSelected(TId id, bool select, bool raiseEvent = true) {
            // Example with Multiple off and items 1, 2, 3: selecting 3 first deselects 1 and 2,
            // honouring raiseEvent for each, then selects 3. Deselecting never touches the other
            // rows.
            if (!Multiple & select)
                foreach (TId listId in Items.Keys) {
                    if (!listId.Equals(id)) Items[listId].SetSelected(false, raiseEvent);
                }

            Items[id].SetSelected(select, raiseEvent);
        }

        public void SelectAll() {
            // Single-selection lists throw here instead of selecting every row.
            if (!Multiple) throw new InvalidOperationException("You cannot select all, since this is a radio button list!");

            Select(true);
        }

        private void Select(bool select) {
            foreach (TItem item in Items.Values) {
                item.Selected = select;
            }
        }

        private void SelectionChanged(TId id, bool selected) {
            OnItemSelected?.Invoke(id, selected);
        }
    }
}
