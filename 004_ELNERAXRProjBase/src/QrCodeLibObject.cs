using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A QR code placed in the scene, as a marker that AR tracking anchors the scene to. Its data
    /// is one of the codes the tracking knows; each code marks one place.
    /// </summary>
    [LibraryId("QrCode")]
    [DefaultFolder("QrCode")]
    public class QrCodeLibObject : LibraryObject
    {
        private const int CodeCount = 10;

        [SerializeField]
        private string _qrCodeData = DefaultCompatibleDatas().First();

        public string QrCodeData
        {
            get => _qrCodeData;
            set => _qrCodeData = value;
        }

        /// <summary>
        /// The codes the AR tracking recognises, in the order new QR objects take them.
        /// </summary>
        public static IEnumerable<string> DefaultCompatibleDatas()
        {
            return Enumerable.Range(1, CodeCount).Select(i => $"QR-{i:00}");
        }
    }
}
