/*
 * Serialized sky settings read by SkyboxManager.ApplySky, where the mode chooses between the
 * colour and the image; a new instance starts in SingleColor mode with grey.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The sky of a scene: a single colour or an image.
    /// </summary>
    [Serializable]
    public class SkyboxData
    {
        [SerializeField]
        private SkyboxMode _mode;

        [SerializeField]
        private Color _color = Color.gray;

        /// <summary>
        /// Drawn only in Image mode; a null image there falls back to the colour.
        /// </summary>
        [SerializeField]
        private ImageMediaObject _image;

        public SkyboxMode Mode
        {
            get => _mode;
            set => _mode = value;
        }

        public Color Color
        {
            get => _color;
            set => _color = value;
        }

        public ImageMediaObject Image
        {
            get => _image;
            set => _image = value;
        }
    }
}
