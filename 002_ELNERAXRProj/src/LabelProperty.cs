/*
 * Style settings for a text-only inspector row, which by default is left-aligned, bold and
 * accent-colored.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class LabelProperty : InspectorProperty
    {
        public HorizontalAlignmentOptions Alignment { get; set; } = HorizontalAlignmentOptions.Left;
        public Color Color { get; set; } = XRProjColors.AccentColor1;
        public FontStyles Style { get; set; } = FontStyles.Bold;
        /// <summary>
        /// Any value of zero or below, including the default -1, leaves the label's existing font
        /// size untouched.
        /// </summary>
        public float CustomFontSize { get; set; } = -1;
        
        public LabelProperty(string name) : base(name)
        {
        }
    }
}
