/*
 * Lets the text in a procedure layout receive raycasts only while the local user has authority in
 * the meeting. It reapplies this whenever the layout updates its content or authority changes.
 */
using ELNERA.BaseVR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRPlatform
{
	[RequireComponent(typeof(ProcedureLayoutController))]
	public class ProcedureRestrictedContent : MonoBehaviour
	{
		[Inject] MeetingController _meeting;
		ProcedureLayoutController _layout;

		void Awake()
		{
			_layout = GetComponent<ProcedureLayoutController>();
			_layout.OnUpdateContent += OnUpdateContent;
			_meeting.OnAuthorityChange += _ =>
			{
				OnUpdateContent();
			};
		}

		void OnUpdateContent()
		{
			bool hasAuthority = _meeting.HasAuthority();

			TextMeshProUGUI[] texts = _layout.GetComponentsInChildren<TextMeshProUGUI>();
			foreach (TextMeshProUGUI t in texts)
			{
				// With raycastTarget off, the text no longer receives pointer input.
				t.raycastTarget = hasAuthority;
			}
		}
	}
}
