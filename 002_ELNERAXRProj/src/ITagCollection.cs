/*
 * Declares three contracts: a tag list you can add to, remove from and mark as edited, with an
 * event for changes; a per-tag selection flag; and a window shown with one collection and one
 * selector.
 */
using System;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public interface ITagCollection {
        System.Collections.Generic.IReadOnlyList<TagObject> Tags { get; }
        void Add(TagObject tag);
        void RemoveTag(TagObject tag);
        void OnTagEdited(TagObject tag);

        /// <summary>
        /// Action carries no arguments, so a listener has to read Tags again to see what changed.
        /// </summary>
        public event Action OnChangedTags;
    }

    public interface ITagSelector
    {
        /// <summary>
        /// Determines if a tag is selected
        /// </summary>
        bool IsTagSelected(TagObject tag);

        /// <summary>
        /// Sets the selection of a tag
        /// </summary>
        void SetTagSelected(TagObject tag, bool selected);
    }

    public interface ITagSelectorWindow {
        bool IsVisible { get; }
        /// <summary>
        /// The collection and the selector are passed separately, so the list of tags and the
        /// record of which are selected can come from different objects.
        /// </summary>
        void Show(string title, ITagCollection collection, ITagSelector selector);
        void Hide();
        bool IsTagSelected(TagObject tag);
        void SelectTagItem(TagObject data, bool isSelected);
        void EditTag(TagObject data);
        void RemoveTag(TagObject data);
    }


}
