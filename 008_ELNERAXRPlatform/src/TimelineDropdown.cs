/*
 * Base for dropdowns that list a scene's timeline clips and mirror the clip open in an injected
 * player. Entry 0 is "None", and entry i shows _clips[i - 1]. Picking an entry opens or closes the
 * player, then raises OnClipSelected. Open and close events from the player move the selection
 * without raising onValueChanged. The flag _ignoreEvents suppresses that mirroring while the
 * dropdown itself is driving the player.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRPlatform
{
	/// <summary>
	/// Execution order -1 makes this Awake run before components at the default order.
	/// </summary>
	[DefaultExecutionOrder(-1)]
	public abstract class TimelineDropdown<TPlayer, TClip> : SceneSelectionComponent
		where TPlayer : ITimelinePlayer<TClip>
		where TClip : MonoBehaviour, IXRTimeline
	{
		public UnityEvent<TClip> OnClipSelected { get; } = new GenericEvent<TClip>();

		TMP_Dropdown _dropdown;
		bool _ignoreEvents;
		List<TClip> _clips;
		
		[Inject] TPlayer _player;

		public TMP_Dropdown Dropdown
		{
			get
			{
				// The dropdown is fetched lazily, so callers can use it before Awake.
				if (_dropdown.IsRefNull())
				{
					_dropdown = GetComponent<TMP_Dropdown>();
				}
				return _dropdown;
			}
		}

		public TPlayer Player => _player;
		public TClip SelectedClip
		{
			get
			{
				int index = _dropdown.value;
				// A value of 0, the "None" entry, maps to null.
				if (index <= 0) { return null; }
				return _clips[index - 1];
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_player.OnOpen.AddListener(OnOpen);
			_player.OnClose.AddListener(() => { OnOpen(null); });
			Dropdown.onValueChanged.AddListener(TimelineChanged);
		}

		protected override void SetScene(XRScene scene)
		{
			// Only active clips in the scene are listed, after the subclass filter has run.
			IEnumerable<TClip> clips = FilterClips(scene.GetObjects<TClip>(false));
			SetClipList(clips.ToList());
		}

		protected virtual IEnumerable<TClip> FilterClips(IEnumerable<TClip> clips)
		{
			return clips;
		}
		
		void SetClipList(List<TClip> clips)
		{
			_clips = clips;
			SetupDropdown();
		}

		void SetupDropdown()
		{
			Dropdown.ClearOptions();
			List<string> names = _clips.Select(clip => clip.Name).ToList();
			// The placeholder at index 0 shifts every clip's entry down by one.
			names.Insert(0, "None");
			Dropdown.AddOptions(names);
			MirrorOpenedClip();
		}

		void OnOpen(TClip clip)
		{
			if (_ignoreEvents) return;
			MirrorOpenedClip();
		}

		void MirrorOpenedClip()
		{
			// IndexOf gives -1 when the player has no clip or an unlisted one, so the value
			// becomes 0, "None". Clip 2 becomes entry 3.
			Dropdown.SetValueWithoutNotify(GetSelectedIndex() + 1);
		}
		
		int GetSelectedIndex()
		{
			return _clips.IndexOf(_player.Clip);
		}

		void TimelineChanged(int index)
		{
			// Opening or closing the player raises its events here, and the flag stops them
			// re-mirroring while this change is in progress.
			_ignoreEvents = true;

			if (index > 0)
			{
				_player.Open(SelectedClip);
			}
			else
			{
				_player.Close();
			}

			_ignoreEvents = false;

			// OnClipSelected is raised with the clip at the chosen index, or null for "None".
			OnClipSelected?.Invoke(SelectedClip);
		}
	}
}
