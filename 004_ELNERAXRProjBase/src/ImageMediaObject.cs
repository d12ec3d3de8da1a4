/*
 * Concrete media object pairing an ImageAsset with Texture media, marked as visual.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class ImageMediaObject : MediaObject<ImageAsset, Texture>, IVisualMediaObject
    {
    }
}
