using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// An item of a <see cref="UIListView{TId,TData,TItem}"/>: it holds its id and data and shows
    /// the data in ItemSetup. Dispose runs when the list removes it.
    /// </summary>
    public abstract class ListViewItem<TId, TData> : MonoBehaviour
    {
        public struct ItemInfo
        {
            public TId Id { get; }
            public TData Data { get; }

            public ItemInfo(TId id, TData data)
            {
                Id = id;
                Data = data;
            }
        }

        /// <summary>
        /// A list item is a UI element: its transform is a RectTransform.
        /// </summary>
        public new RectTransform transform =>
            base.transform as RectTransform ?? gameObject.AddComponent<RectTransform>();

        public ItemInfo Info { get; private set; }
        public TId Id => Info.Id;
        public TData Data => Info.Data;

        public void Setup(TId id, TData data)
        {
            Info = new ItemInfo(id, data);
            ItemSetup(data);
        }

        protected abstract void ItemSetup(TData data);

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Position among the container's children, which is the display order.
        /// </summary>
        public int GetIndex() => transform.GetSiblingIndex();

        public void SetIndex(int index) => transform.SetSiblingIndex(index);

        /// <summary>
        /// Moves the item after its siblings, so it is drawn on top of them.
        /// </summary>
        public void SetAsLast() => transform.SetAsLastSibling();
    }
}
