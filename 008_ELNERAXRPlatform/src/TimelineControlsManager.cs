/*
 * Enables the TimelineUIControl children when the dropdown selects a clip and disables them when
 * it selects none.
 */
using UnityEngine;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class TimelineControlsManager<TDropdown, TPlayer, TClip> : MonoBehaviour
		where TDropdown : TimelineDropdown<TPlayer, TClip>
		where TPlayer : ITimelinePlayer<TClip>
		where TClip : MonoBehaviour, IXRTimeline
	{
		[SerializeField] TDropdown _dropDown;
		TimelineUIControl[] _controls;

		protected virtual void Awake()
		{
			_dropDown.OnClipSelected.AddListener(OnClipSelected);
			// Collects only the controls present under this object at Awake.
			_controls = GetComponentsInChildren<TimelineUIControl>();
		}

		void OnClipSelected(TClip clip)
		{
			bool enable = clip != null;
			UpdateControls(enable);
		}

		void UpdateControls(bool enable)
		{
			foreach (TimelineUIControl control in _controls)
			{
				control.SetEnabled(enable);
			}
		}
	}
}
