using UnityEngine.Events;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{ // Script for the Control Panel available tools list.
	/// <summary>
	/// List of tool toggles keyed by tool id, each item carrying the on/off callback.
	/// </summary>
	public class CPToolList : UIListView<string, UnityAction<string, bool>, CPToolItem>{}
}
