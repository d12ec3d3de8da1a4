/*
 * A list of inspector sections keyed by component type. Add prepares a drawer's layout and keys it
 * by its ComponentType; AddNotSupportedInspector adds a section with no drawer. Each item's remove
 * and paste events are relayed as list-level events that carry the item. The relay delegates are
 * stored per item so RemoveItem can detach exactly those listeners before the base removal.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProj;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class InspectorList : UIListView<Type, ComponentDrawer, InspectorItem>
    {
        public new void Add(ComponentDrawer inspector)
        {
            inspector.gameObject.GetOrCreateComponent<LayoutElement>().minHeight = 0;
            // A top-centre pivot keeps the drawer anchored at its top edge when its height
            // changes.
            inspector.Transform.pivot = new Vector2(0.5f, 1f);
            
            AddItem(inspector.ComponentType, inspector);
        }
        
        protected override void ItemSetup(InspectorItem item, Type id, [CanBeNull] ComponentDrawer data)
        {
            base.ItemSetup(item, id, data);
            
            // The delegate instances are kept because RemoveListener matches by reference. A new
            // lambda at removal time would not detach anything.
            _onTryRemoveCallbacks[item] = () =>
            {
                OnTryRemoveComponent.Invoke(item);
            };
            
            _onPasteCallbacks[item] = () =>
            {
                OnPasteComponent.Invoke(item);
            };
            
            item.OnTryRemoveComponent.AddListener(_onTryRemoveCallbacks[item]);
            item.OnPasteComponent.AddListener(_onPasteCallbacks[item]);
        }

        public override void RemoveItem(Type id)
        {
            // Listeners are detached and the stored delegates dropped before the base removal, so
            // no relay outlives its item.
            var item = Items[id];
            item.OnTryRemoveComponent.RemoveListener(_onTryRemoveCallbacks[item]);
            item.OnPasteComponent.RemoveListener(_onPasteCallbacks[item]);
            _onTryRemoveCallbacks.Remove(item);
            _onPasteCallbacks.Remove(item);
            base.RemoveItem(id);
        }

        /// <summary>
        /// Adds information about components even without installed inspectors.
        /// </summary>
        public void AddNotSupportedInspector(Type type) => AddItem(type, null);

        public UnityEvent<InspectorItem> OnTryRemoveComponent { get; } = new GenericEvent<InspectorItem>();
        
        public UnityEvent<InspectorItem> OnPasteComponent { get; } = new GenericEvent<InspectorItem>();
        
        private readonly System.Collections.Generic.Dictionary<InspectorItem, UnityAction> _onTryRemoveCallbacks = new ();
        
        private readonly System.Collections.Generic.Dictionary<InspectorItem, UnityAction> _onPasteCallbacks = new ();
    }
}
