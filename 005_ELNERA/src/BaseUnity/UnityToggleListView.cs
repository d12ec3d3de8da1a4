/*
 * Toggle list view specialised to Unity Toggle rows and ToggleGroup.
 */
using UnityEngine.UI;

namespace ELNERA.BaseUnity {
    public class UnityToggleListView<TId, TData, TItem> : ToggleListView<TId, TData, TItem, Toggle, ToggleGroup>
        where TItem : UnityToggleListItem<TId, TData> {
    }
}
