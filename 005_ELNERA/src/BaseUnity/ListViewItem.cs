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

            public ItemInfo(TId id)
            {
                Id = id;
            }
        }

        public ItemInfo Info { get; private set; }
        public TId Id => Info.Id;
        public TData Data { get; private set; }

        public void Setup(TId id, TData data)
        {
            Info = new ItemInfo(id);
            Data = data;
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
    }
}
