/*
 * Lets tools be switched by string id: Awake registers the menu tool under the left manager and
 * the teleporter, snapshot, laser and 3D-write tools under the right one, keyed by each tool's Id.
 * SetEnabled routes to that tool's manager, and each registered tool's OnEnabled is forwarded as
 * OnToolChangeStatus with its id.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
  /// <summary>
  /// Class to manage the enable and disable of remote tools
  /// </summary>
  public class RemoteToolEnabler : MonoBehaviour
  {
    private readonly Dictionary<string, Tool> _toolMap = new Dictionary<string, Tool>();
    private readonly Dictionary<string, ToolManager> _managerMap = new Dictionary<string, ToolManager>();

    /// <summary>Event that occurs when a tool changes status</summary>
    public UnityEvent<string, bool> OnToolChangeStatus = new GenericEvent<string, bool>();

    public ToolManager LeftManager;
    public UserMenuTool MenuTool;
    public ToolManager RightManager;
    public TeleporterTool RightTeleporterTool;
    public LaserTool LaserTool;
    public Write3DTool Write3DTool;
    public SnapshotTool SnapshotTool;

    private void Awake()
    {
      AddToMap(this.MenuTool, LeftManager);
      AddToMap(this.RightTeleporterTool, RightManager);
      AddToMap(SnapshotTool, RightManager);
      AddToMap(LaserTool, RightManager);
      AddToMap(Write3DTool, RightManager);
    }

    /// <summary>Enable or disable a tool</summary>
    public void SetEnabled(string id, bool enable)
    {
      // An unregistered id throws KeyNotFoundException.
      ToolManager manager = _managerMap[id];
      Tool tool = _toolMap[id];

      if (enable)
      {
        manager.EnableTool(tool);
      }
      else
      {
        manager.DisableTool(tool);
      }
    }

    /// <summary> Check if a tool is enabled </summary>
    public bool IsEnabled(string id)
    {
      return _toolMap[id].IsEnabled;
    }

    private void AddToMap(Tool tool, ToolManager manager)
    {
      // Id is read at registration, so it must be set by Awake; two tools with the same Id make
      // Add throw.
      tool.OnEnabled += enable => { OnToolChangeStatus.Invoke(tool.Id, enable); };
      _toolMap.Add(tool.Id, tool);
      _managerMap.Add(tool.Id, manager);
    }
  }
}
