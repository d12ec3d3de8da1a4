/*
 * List view keyed by string id, holding MediaItemData shown as MediaThumbnail items.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class ThumbnailList : UIListView<string, MediaItemData, MediaThumbnail>
    {
    }
}
