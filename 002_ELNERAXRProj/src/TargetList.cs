/*
 * Keeps rows keyed by component instance ID in step with a new set of components: Setup adds rows
 * for new components, removes rows whose component is absent and reapplies the selection mark.
 * Selection lives on each row, so TryGetSelectedItem and scrolling find the first row marked
 * selected.
 */
using ELNERA.BaseUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    
    public class TargetList : UIListView<int, Component, TargetItem>
    {
        /// <summary>
        /// Removals are gathered first and applied after the loop so the item collection is not
        /// changed while it is enumerated; the buffer is emptied after each Setup.
        /// </summary>
        private readonly List<int> _toRemove = new List<int>();
        
        [SerializeField] private ScrollRect _scroll;

        public Action<Component, bool> OnItemSelected { get; set; }

        public void Setup(List<Component> components, Component selected){
            foreach(var component in components)
            {
                if(!HasItem(component.GetInstanceID())){
                    // Only new rows receive the current OnItemSelected; rows that already exist
                    // keep the handler they were given.
                    AddItem(component.GetInstanceID(), component).OnSelected = OnItemSelected;
                }
            }
            foreach(var item in this)
            {
                if(!components.Contains(item.Data))
                {
                    _toRemove.Add(item.Id);
                }
            }
            foreach(var idToRemove in _toRemove)
            {
                RemoveItem(idToRemove);
            }
            _toRemove.Clear();
            SetSelected(selected);
        }

        public void SetSelected(Component selected)
        {
            foreach(var item in Items.Values)
            {
                item.SetSelected(selected == item.Data);
            }
        }

        public void ScrollSelectedItemIntoView()
        {
            if (TryGetSelectedItem(out var selectedItem))
                _scroll.ScrollTo(selectedItem.GetRectTransform());
        }

        public bool TryGetSelectedItem(out TargetItem result)
        {
            foreach (var item in this)
            {
                if (item.IsSelected)
                {
                    result = item;
                    return true;
                }
            }

            result = null;
            return false;
        }
        
    }

}
