/*
 * Creates list items through Zenject's instantiator, so each spawned item prefab gets its
 * dependencies injected; items can only be created after the container has called the injected
 * method.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.BaseUnity {
    public class DiListView<TId, TData, TListItem> : UIListView<TId, TData, TListItem>
        where TListItem : ListViewItem<TId, TData> {
        private IInstantiator _instantiator;

        [Inject]
        public void Constructor(IInstantiator instantiator) {
            _instantiator = instantiator;
        }

        protected override TListItem InstantiateNewItem() {
            return _instantiator.InstantiatePrefabForComponent<TListItem>(ItemPrefab, ItemContainer);
        }
    }
}
