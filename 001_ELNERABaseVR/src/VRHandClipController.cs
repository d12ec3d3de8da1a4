/*
 * Keeps the hand model's animation source in step with the owner's active tool. On remote copies,
 * this component destroys itself when networking starts.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Wrapper class for the hand clip source behavior
	/// </summary>
	public class VRHandClipController : MonoBehaviour
	{
		private VRController _controller;

		private void Awake()
		{
			_controller = GetComponentInParent<VRController>();

			_controller.OnNetStart += NetworkStart;
		}

		private void NetworkStart()
		{
			if (_controller.IsOwner) {
				GetComponent<ToolManager>().OnActiveToolChanged += ActiveToolChanged;
			}
			else {
				Destroy(this);
			}
		}

		private void ActiveToolChanged(Tool tool)
		{
			// A null tool passes null, and the model then sets its hand state back to 0 (Idle).
			_controller.HandModel.SetClipSource(tool?.HandClipSource);
		}
	}
}
