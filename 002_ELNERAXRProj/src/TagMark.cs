/*
 * A small coloured mark for one tag: its image takes the tag's colour and its tooltip body shows
 * the tag's name.
 */
using ELNERA.BaseUnity;
using ModelShark;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Represent the small color mark on top of the object.
    /// </summary>
    [RequireComponent(typeof(TooltipTrigger))]
    public class TagMark : ListViewItem<string, TagObject>
    {
        public Image Image;

        private TooltipTrigger _tooltip;

        private void Awake()
        {
            // RequireComponent guarantees the TooltipTrigger that ItemSetup uses.
            _tooltip = GetComponent<TooltipTrigger>();
        }

        protected override void ItemSetup(TagObject data)
        {
            Image.color = data.Color;

            _tooltip.SetText("BodyText", data.Name);
        }
    }

}
