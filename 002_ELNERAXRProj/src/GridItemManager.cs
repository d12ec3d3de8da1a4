/*
 * Keeps a pool of instances of a grid element template and resizes the active set to a requested
 * count. GetItems trims from the end, deactivating and pooling the removed items. It then grows
 * the set by reactivating pooled items, and clones Template under this transform only when the
 * pool is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class GridItemManager<TItem> : MonoBehaviour where TItem : GridItem
    {
        private readonly Stack<TItem> _pool = new Stack<TItem>();
        private readonly List<TItem> _items = new List<TItem>();
        public TItem Template;

        /// <summary>
        /// Returns the internal list itself, so callers see later resizes. A count of zero
        /// deactivates every item.
        /// </summary>
        public List<TItem> GetItems(int count)
        {
            while(_items.Count > count)
            {
                RemoveLastLine();
            }
            while(_items.Count < count)
            {
                AddNewLine();
            }
            return _items;
        }

        private void AddNewLine()
        {
            TItem line = _pool.Count > 0 ? _pool.Pop() : InstantiateNewLine();

            line.gameObject.SetActive(true);
            _items.Add(line);
        }

        private TItem InstantiateNewLine()
        {
            // Passing false for worldPositionStays keeps the template's local layout relative to
            // this transform.
            GameObject newLineObject = Instantiate(Template.gameObject, transform, false);
            return newLineObject.GetComponent<TItem>();
        }

        private void RemoveLastLine()
        {
            int index = _items.Count - 1;
            TItem line = _items[index];
            
            line.gameObject.SetActive(false);
            _items.RemoveAt(index);
            _pool.Push(line);
        }
    }
}
