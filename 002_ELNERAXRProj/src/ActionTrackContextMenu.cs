/*
 * Adds a right-click context menu to a non-group track row. The menu offers to add a default clip
 * at the timeline time under the click, and every other click is passed up to the parent
 * hierarchy.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
	[RequireComponent(typeof(UITrackItem))]
	public class ActionTrackContextMenu : MonoBehaviour, IPointerClickHandler
	{
		[Inject] private UITrackList _trackList;
		[Inject] private IGridTimeManager _gridTime;
		[Inject] private IUndoManager _undo;

		private UITrackItem _track;
		private bool IsGroup => _track.Item is TrackGroup;
		
		private void Awake()
		{
			_track = GetComponent<UITrackItem>();
		}

		private void AddClipWithMenu(Vector2 mousePos)
		{
			float start = _gridTime.GetTimeInScreenPosition(mousePos, false);
			// mousePos is captured when the menu opens, so the clip starts at the time under the
			// original right-click even if the item is picked elsewhere. The add also receives the
			// undo manager.
			ActionTrackUIHelpers.AddDefaultClip(_trackList, _track.Data, start, _undo);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsGroup && eventData.button == PointerEventData.InputButton.Right)
			{
				var mousePos = eventData.position;
			
				var menu = SingletonBehaviour<ContextMenuPanel>.Instance;
				menu.AddNewItem("Timeline.AddNewClip", () => AddClipWithMenu(mousePos));
				menu.Show(eventData.position, true);
			}
			else // Forward event to parent if is not for trigger context-menu
			{
				ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerClickHandler);
			}
		}
	}
}
