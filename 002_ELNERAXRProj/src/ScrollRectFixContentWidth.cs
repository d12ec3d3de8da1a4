/*
 * Keeps a ScrollRect's content as wide as its viewport, but never narrower than the content
 * LayoutElement's minWidth, so horizontal scrolling appears only when the viewport is smaller than
 * that minimum. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectFixContentWidth : UIBehaviour
    {
        private ScrollRect _scroll;
        private LayoutElement _contentLayout;
        private RectTransform _content;
        private RectTransform _viewport;

        private bool _init;

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        /// <summary>
        /// Also called from the resize callback, so the references exist even if that callback
        /// fires before Awake; _init makes the lookup happen once. The content must have a
        /// LayoutElement.
        /// </summary>
        private void Init()
        {
            if (_init)
            {
                return;
            }

            _init = true;
            _scroll = GetComponent<ScrollRect>();
            _content = _scroll.content;
            _contentLayout = _content.GetComponent<LayoutElement>();
            _viewport = _scroll.viewport;
        }

        /// <summary>
        /// For example, with minWidth 450, a 300-wide viewport sets the content width to 450, while
        /// a 600-wide one sets it to 600. Only sizeDelta.x is changed; the height is kept.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            Init();
            
            var viewportWidth = _viewport.rect.width;
            var size = _content.sizeDelta;
            var contentWidth = _contentLayout.minWidth;
            
            if (viewportWidth < contentWidth)
            {
                viewportWidth = contentWidth;
            }
            
            size.x = viewportWidth;
            _content.sizeDelta = size;
        }
    }
}
