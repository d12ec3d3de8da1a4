/*
 * Spawns a MediaPanel into the user menu, pointed at the MediaSource on the same object, and sets
 * that source's Id before the base spawn logic runs.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(MediaSource))]
    public class MediaSourceMenuCreator : DynamicUserMenuContent
    {
        private MediaSource _mediaSource;

        protected override void Awake()
        {
            base.Awake();

            _mediaSource = GetComponent<MediaSource>();
        }

        protected override void OnSpawn(VRPlayer player, UserMenuTab tab, DisplayGroup panel)
        {
            panel.GetComponent<MediaPanel>().MediaSourceId = _mediaSource.Id;
            base.OnSpawn(player, tab, panel);
        }
    }
}
