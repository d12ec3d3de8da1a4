/*
 * Concrete media object pairing an AudioAsset with its AudioClip media.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class AudioMediaObject : MediaObject<AudioAsset, AudioClip>
    {
    }
}
