using System;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A text shown as media (in a popup): the text and how it is drawn.
    /// </summary>
    [Serializable]
    public class TextMedia : IMedia
    {
        [SerializeField] private string _text;
        [SerializeField] private TextAlignmentOptions _alignment;
        [SerializeField] private bool _autoFontSize;
        [SerializeField] private Color _fontColor = Color.white;

        /// <summary>
        /// Raised by ReportUpdate, after the text or its style was changed.
        /// </summary>
        [field: NonSerialized]
        public event Action OnUpdate;

        public string Name => _text;
        public Texture2D[] Thumbnails => null;

        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public TextAlignmentOptions Alignment
        {
            get => _alignment;
            set => _alignment = value;
        }

        public bool AutoFontSize
        {
            get => _autoFontSize;
            set => _autoFontSize = value;
        }

        public Color FontColor
        {
            get => _fontColor;
            set => _fontColor = value;
        }

        public void ReportUpdate() => OnUpdate?.Invoke();
    }
}
