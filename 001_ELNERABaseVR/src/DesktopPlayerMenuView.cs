/*
 * Wires a desktop menu that lets the local ScreenPlayer jump to, or stay locked onto, the player
 * picked in a dropdown. Any new selection drops an existing lock, and both controls stay disabled
 * until the dropdown has players and a single one is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class DesktopPlayerMenuView : MonoBehaviour
	{
		public PlayerDropdown PlayerList;

		public Button GoTo;

		public Toggle LockTo;

		private ScreenPlayer _localPlayer;

		private PlayerController Selected => PlayerList.Selected;

		private void Start()
		{
			Initialize();
		}

		private void Initialize()
		{
			PlayerList.OnChangeSelection.AddListener(OnChangeSelection);
			GoTo.onClick.AddListener(() => { _localPlayer.GoToPlayer(Selected); });
			LockTo.onValueChanged.AddListener(LockToggle);

			// The listeners added above read _localPlayer only when clicked, so assigning it after
			// wiring them is enough.
			_localPlayer = PlayerController.GetOwner<ScreenPlayer>();

			LockTo.interactable = GoTo.interactable = false;
		}

		private void LockToggle(bool isOn)
		{
			if (isOn)
			{
				Lock();
				return;
			}

			Unlock();
		}

		private void OnChangeSelection()
		{
			Unlock();
			// Resets the toggle without raising onValueChanged, so LockToggle does not run a
			// second Unlock.
			LockTo.SetIsOnWithoutNotify(false);

			LockTo.interactable = GoTo.interactable = (PlayerList.HasPlayers && !PlayerList.AllSelected);
		}

		private void Lock()
		{
			_localPlayer.LockToPlayer(Selected);
		}

		private void Unlock()
		{
			_localPlayer.Unlock();
		}
	}
}
