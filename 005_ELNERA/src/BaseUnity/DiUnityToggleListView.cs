/*
 * Toggle list view whose rows are created by the Zenject instantiator under ItemContainer, so each
 * row prefab gets its dependencies injected. Constructor must run before the first row is created.
 */
using Zenject;
using UnityEngine;

namespace ELNERA.BaseUnity {
    public class DiUnityToggleListView<TId, TData, TItem> : UnityToggleListView<TId, TData, TItem>
        where TItem : UnityToggleListItem<TId, TData> {
        private IInstantiator _instantiator;

        [Inject]
        public void Constructor(IInstantiator instantiator) {
            _instantiator = instantiator;
        }

        protected override TItem InstantiateNewItem() {
            return _instantiator.InstantiatePrefabForComponent<TItem>(ItemPrefab, ItemContainer);
        }
    }
}
