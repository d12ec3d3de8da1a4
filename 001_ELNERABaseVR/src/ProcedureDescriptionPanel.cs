/*
 * Shows each task that ProcedureManager switches to as "depth - description", for example "2 -
 * text", by subscribing to its OnChangeTask event in Awake.
 */
using TMPro;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class ProcedureDescriptionPanel : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _descriptionText;

		private ProcedureManager Manager => ProcedureManager.Instance;

		private void Awake()
		{
			Manager.OnChangeTask += OnChangeTask;
		}

		private void OnChangeTask(ProcedureTask from, ProcedureTask to, ChangeTaskReason reason)
		{
			string text = to.GetBestDescription();
			int depth = to.GetDepth();
			_descriptionText.text = $"{depth} - {text}";
		}
	}
}
