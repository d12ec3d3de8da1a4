/*
 * Toggle list view specialised to RadioButton rows grouped by RadioGroup.
 */
namespace ELNERA.BaseUnity {
    public class RadioButtonListView<TId, TData, TItem> : ToggleListView<TId, TData, TItem, RadioButton, RadioGroup>
        where TItem : RadioButtonListItem<TId, TData> {
    }
}
