using Photon.Pun;

namespace ELNERA.BaseVR
{ // Script applied to all tools that are activated by the User Menu Panel.
	public class UITool : Tool
	{
		[PunRPC]
		protected override void RPC_SetActive(bool active){}
	}
}
