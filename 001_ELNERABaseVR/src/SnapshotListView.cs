/*
 * Lists snapshot thumbnails keyed by string id, each showing a Texture2D.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class SnapshotListView : UIListView<string, Texture2D, SnapshotThumbnail>
	{
	}
}
