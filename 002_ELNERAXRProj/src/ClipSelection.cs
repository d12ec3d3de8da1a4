/*
 * Turns pointer input on timeline clips into changes of the shared clip selection. On click,
 * Control toggles, Shift extends a range from the first selected clip, and otherwise a single clip
 * is selected. Dragging a rectangle adds every overlapped clip, or removes them with Control held.
 * Every change runs inside the selection's Modify call for the clip type, and a background click
 * clears the selection unless a rectangle selection is in progress.
 */
using Battlehub.UIControls;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
	public class ClipSelection : MonoBehaviour, IPointerClickHandler
	{
		[Inject] private ITimelineSelection _selection;
		[Inject] private UITrackList _trackList;
		[Inject] private VirtualizingTreeView _trackView;

		/// <summary>
		/// Set when a pointer-down on an already selected clip has deferred the choice to
		/// pointer-up. A clip drag clears it, so dragging a multi-selection keeps it intact.
		/// </summary>
		private bool _usePointerUp;
		private MouseRect _rect;

		private bool _rectSelection;

		public int SelectedCount => _selection.Count;
		
		public bool Control => Input.GetKey(KeyCode.LeftControl);
		public bool Shift => Input.GetKey(KeyCode.LeftShift);
		public bool Alt => Input.GetKey(KeyCode.LeftAlt);

		private void Awake()
		{
			_trackList.ClipPointerUp += OnPointerUp;
			_trackList.ClipPointerDown += OnPointerDown;

			_trackList.BeginClipDrag += (PointerEventData data) => _usePointerUp = false;

			_rect = GetComponent<MouseRect>();
			_rect.OnBeginDraw += BeginRectSelect;
			_rect.OnEndDraw += RectSelect;
		}

		private bool IsSelected(TimelineNode item) => _selection.Contains(item);

		public void OnPointerUp(PointerEventData eventData, TimelineNode clip)
		{
			if (!Alt && eventData.button == PointerEventData.InputButton.Left &&
			    _usePointerUp && IsSelected(clip))
			{
				SelectClicked(clip);
			}
		}
		
		public void OnPointerDown(PointerEventData eventData, TimelineNode clip)
		{
			// Pressing an unselected clip, or any clip with Shift, selects at once. Pressing a
			// selected clip waits for pointer-up.
			bool shouldSelect = Shift || !IsSelected(clip);
			if (!Alt && eventData.button == PointerEventData.InputButton.Left && shouldSelect)
			{
				SelectClicked(clip);
			}

			_usePointerUp = !shouldSelect;
		}

		private void BeginRectSelect(System.ComponentModel.CancelEventArgs args)
		{
			// Rectangle selection needs Alt released and the shared cursor claimed by this
			// component; otherwise the draw is cancelled. RectSelect releases the cursor
			// afterwards.
			bool shouldSelect = !Input.GetKey(KeyCode.LeftAlt) && PointerManager.TryUseCursor(this);
			args.Cancel = !shouldSelect;
			_rectSelection = shouldSelect;
		}

		private void RectSelect(Rect rect)
		{
			ModifySelection(DoRectSelection);
			
			PointerManager.ReleaseCursor(this);
			_rectSelection = false;
		}

		private void DoRectSelection()
		{
			bool hadSelection = false;
			// Without modifiers the rectangle replaces the selection; with Shift or Control it
			// adds to it or removes from it.
			if (!Shift && !Control)
			{
				_selection.Clear();
			}
			
			foreach (var track in _trackList)
			{
				foreach (var clip in track.ClipList)
				{
					if (_rect.Overlaps(clip.transform))
					{
						hadSelection = true;
						var item = clip.Item;
						if (Control)
						{
							_selection.Remove(item);
						}
						else
						{
							_selection.Add(item);
						}
					}
				}
			}
			
			// A rectangle that overlaps nothing clears the whole selection, even with Shift or
			// Control held.
			if (!hadSelection)
			{
				_selection.Clear();
			}
		}
		
		private void SelectClicked(TimelineNode item)
		{
			ModifySelection(() =>
			{
				if (Control) {
					Toggle(item);
				}
				else if (Shift && SelectedCount > 0) {
					ShiftSelect(item);
				}
				else {
					SingleSelect(item);
				}
			});
		}

		private void SingleSelect(TimelineNode item)
		{
			_selection.Clear();
			_selection.Add(item);
		}

		private void ShiftSelect(TimelineNode last)
		{
			// The first selected clip is the range anchor. The selection is rebuilt as the anchor,
			// then the clips between, then the clicked clip.
			var first = _selection[0];
			_selection.Clear();
			_selection.Add(first);

			GetFromAndTo(first, last, out var fromData, out var toData);
			
			SelectInBetweens(fromData, toData);
			
			_selection.Add(last);
		}

		private void Toggle(TimelineNode item)
		{
			if (IsSelected(item))
			{
				_selection.Remove(item);
			}
			else
			{
				_selection.Add(item);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (_rectSelection)
			{
				return;
			}
			ModifySelection(_selection.Clear);
		}

		private void ModifySelection(System.Action action)
		{
			_selection.Modify(SelectionType.CLIP, action);
		}

		private void GetFromAndTo(TimelineNode first, TimelineNode last, out ClipData fromData, out ClipData toData)
		{
			fromData = ClipSelectionHelpers.GetClipData(_trackView, first);
			toData = ClipSelectionHelpers.GetClipData(_trackView, last);

			if (fromData.Compare(toData))
			{
				var temp = fromData;
				fromData = toData;
				toData = temp;
			}
		}

		private void SelectInBetweens(ClipData fromData, ClipData toData)
		{
			for (int i = 0; i < _trackView.Items.Count; i++)
			{
				var track = (ITrackDrawable)_trackView.Items[i];

				if (GetInterval(fromData, toData, i, out float fromTime, out float toTime))
				{
					foreach (var clip in track.GetClips())
					{
						if (clip != fromData.Clip && clip != toData.Clip 
						                          && clip.Start >= fromTime 
						                          && clip.GetEndTime() <= toTime)
						{
							_selection.Add(clip.DataItem);
						}
					}
				}
			}
		}

		private bool GetInterval(ClipData fromData, ClipData toData, int trackIndex, out float fromTime, out float toTime)
		{
			fromTime = 0f;
			// Tracks between the two end tracks get no time limit. The end tracks are bounded by
			// the anchor's start and the clicked clip's start. For example, going from track 1 at
			// 2 s to track 3 at 5 s selects track 1 clips starting at 2 s or later, all of track
			// 2, and track 3 clips ending by 5 s.
			toTime = float.PositiveInfinity;

			if (!trackIndex.IsBetween(fromData.TrackIndex, toData.TrackIndex))
			{
				return false;
			}

			if (trackIndex == fromData.TrackIndex)
			{
				fromTime = fromData.Clip.Start;
			}
			if (trackIndex == toData.TrackIndex)
			{
				toTime = toData.Clip.Start;
			}

			return true;
		}
	}
}
