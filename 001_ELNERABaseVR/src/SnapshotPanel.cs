/*
 * Keeps a thumbnail list in step with the snapshot media source. Initialize adds a thumb for each
 * stored snapshot, then follows the source's add and remove events and the screen's media changes.
 * The injected Constructor must run before Initialize, which uses _source and _screen. Only the
 * owning player's thumbs get select and delete actions.
 */
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
	public class SnapshotPanel : ToolMenuPanel<SnapshotTool>
	{
		public SnapshotListView ThumbsList;
		private PlayerController _player;
		private CanvasScreen _screen;
		private MediaSource _source;

		[Inject]
		public void Constructor(CanvasScreen screen, MediaManager manager)
		{
			_screen = screen;
			_source = manager.GetMediaSource(SnapshotMediaSource.ID);
		}

		protected override void Initialize(SnapshotTool tool)
		{
			_player = GetComponentInParent<PlayerController>();
			// Existing snapshots are listed before the listeners are attached, so none are missed.
			foreach (var (snapId, snap) in _source.MediaMap)
			{
				SnapshotAdded(snapId, snap);
			}

			_source.OnAddMedia.AddListener(SnapshotAdded);
			_source.OnRemoveMedia.AddListener(SnapshotRemoved);
			_screen.OnMediaChanged.AddListener(MediaLoaded);
		}
		
		private void SnapshotAdded(string snapshotId, IMedia data)
		{
			var thumbImage = ((ImageAsset) data).Target;
			var thumb = ThumbsList.AddItem(snapshotId, (Texture2D) thumbImage);
			if (_player.IsOwner)
			{
				thumb.OnSelected.AddListener(() => _screen.PlayMedia(_source.Id, snapshotId));
				thumb.OnDeleted.AddListener(() => _source.RemoveMedia(snapshotId));
			}
		}

		private void SnapshotRemoved(string id)
		{
			ThumbsList.RemoveItem(id);
		}

		private void MediaLoaded(MediaChangedArgs mediaChangedArgs)
		{
			var (sourceId, id) = mediaChangedArgs;
			foreach (var thumb in ThumbsList)
			{
				// A thumb is selected only when the screen plays this source and its id, so media
				// from another source clears every thumb.
				thumb.RadioBtn.SetSelected(sourceId == _source.Id && id == thumb.Id, false);
			}
		}
	}
}
