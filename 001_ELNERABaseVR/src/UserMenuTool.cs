using UnityEngine;
using Photon.Pun;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{ // Script for the User Menu tool.
	public class UserMenuTool : Tool
	{
		[SerializeField]
		private Texture2D _controllerIcon;
		[SerializeField]
		private GameObject _controllerAdapter;
        public UserMenu Menu;

		[PunRPC]
		protected override void RPC_SetActive(bool active)
		{
			if (IsOwner)
			{
				// Only the owner changes the hand pose and opens the menu, since the menu belongs
				// to the local user.
				HandClipSource.StateEnum = active ? HandState.Pointing : HandState.Idle;

				if (active) Menu.Show();
				else Menu.Hide();
			}

			if (active)
			{
				// If active, display user menu icon
				Hand.SetControllerIcon(_controllerIcon);
			}

			// Hand gets animation from user menu button
			_controllerAdapter.SetActive(active);
		}
	}
}
