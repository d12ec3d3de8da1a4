/*
 * On Awake, caches the controller on this object plus the first radial menu and tool manager in
 * its children, next to an assigned menu socket.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
  public class ControllerReferences : MonoBehaviour
  {
    public Transform MenuSocket;
    public VRController Controller { get; private set; }
    public RadialMenu ToolsMenu { get; private set; }
    public ToolManager Manager { get; private set; }

    private void Awake()
    {
      Controller = GetComponent<VRController>();
      ToolsMenu = GetComponentInChildren<RadialMenu>();
      Manager = GetComponentInChildren<ToolManager>();
    }
  }
}
