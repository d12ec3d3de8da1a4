/*
 * Bookmark item that shows a procedure task's name and a preview image, and reports clicks with
 * its task. The preview comes from a hotspot screenshot taken during project loading.
 */
using System;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	[RequireComponent(typeof(Button))]
	public class BookmarkListItem : ListViewItem<int, ProcedureTask>
	{
		public TextMeshProUGUI NameText;

		public RawImage IconImage;

		Button _button;

		public Action<ProcedureTask> OnClick;

		[SerializeField]
		Texture2D _defaultBookmarkIcon;

		void Awake()
		{
			_button = GetComponent<Button>();
			_button.onClick.AddListener(Clicked);
		}

		void Clicked()
		{
			// Data is the task given to the most recent ItemSetup call.
			OnClick?.Invoke(Data);
		}

		protected override void ItemSetup(ProcedureTask data)
		{
			NameText.text = data.GetTextField("task_name");
			IconImage.texture = GetPreview(data);
		}

		/// <summary>
		/// Returns the Preview of the Target hotspot of the first HotspotTrack found under a step's
		/// animation. Steps without an animation are skipped. If no step has one, the serialized
		/// default icon is returned.
		/// </summary>
		Texture2D GetPreview(ProcedureTask data)
		{
			foreach (TaskStep step in data.Steps) //find first usable move step
			{
				XRAnimation anim = step.Target;
				if (anim == null) { continue; }

				var inner = anim.GetComponentInChildren<HotspotTrack>();
				if (inner != null) { return inner.Target.Preview; }
			}

			return _defaultBookmarkIcon;
		}
	}
}
