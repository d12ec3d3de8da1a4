/*
 * Pools separator lines under this object. AddSeparator reuses a hidden instance or clones
 * Template, then activates it and moves it to the end of the siblings. Clear hides each active
 * separator and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class SeparatorPool : MonoBehaviour
    {
        public RectTransform Template;

        private readonly Stack<RectTransform> _pool = new ();
        private readonly List<RectTransform> _items = new ();

        public void AddSeparator()
        {
            RectTransform instance = _pool.Count > 0 ? _pool.Pop() : InstantiateNewLine();
            
            instance.gameObject.SetActive(true);
            // Moving it to the last sibling places the separator after everything added before it.
            instance.SetAsLastSibling();
            _items.Add(instance);
        }

        public void Clear()
        {
            foreach (var rectTransform in _items)
            {
                _pool.Push(rectTransform);
                rectTransform.gameObject.SetActive(false);
            }
            
            _items.Clear();
        }

        private RectTransform InstantiateNewLine() => Instantiate(Template.gameObject, transform, false).GetComponent<RectTransform>();
    }
}
