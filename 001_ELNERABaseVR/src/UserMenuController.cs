/*
 * On the owning client, polls the Menu button on both controllers each frame. Pressing it on the
 * current hand swaps between the menu tool and that hand's radial tools menu locally. Pressing it
 * on the other hand sends a buffered RPC that moves the menu to that hand on every client.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
  public class UserMenuController : NetworkedBehaviour
  {
    public UserMenuTool MenuTool;
    public ControllerReferences LeftReferences;
    public ControllerReferences RightReferences;

    private ControllerReferences _current;

    private void Awake()
    {
      // The menu starts on the left hand.
      _current = LeftReferences;
    }

    protected override void Update()
    {
      base.Update();
      if (IsOwner)
      {
        CheckMenuButton(LeftReferences);
        CheckMenuButton(RightReferences);
      }
    }

    private void CheckMenuButton(ControllerReferences refs)
    {
      bool menuDown = refs.Controller.GetButton(ButtonId.Menu).Down;

      if (menuDown)
      {
        if (refs != _current)
        {
          bool left = refs == LeftReferences;
          ChangeMenu(left);
        }
        else
        {
          ToggleMenu();
        }
      }
    }

    private void ToggleMenu()
    {
      var manager = _current.Manager;
      var menu = _current.ToolsMenu;

      if (manager.IsToolEnabled(MenuTool))
      {
        manager.DisableTool(MenuTool);
        menu.enabled = true;
      }
      else
      {
        manager.EnableTool(MenuTool);
        menu.enabled = false;
      }
    }

    private void ChangeMenu(bool leftHand)
    {
      // Buffered, so late joiners replay the hand changes in order and end on the latest one.
      RPC("RPC_ChangeMenu", RpcTarget.AllBuffered, leftHand);
    }

    [PunRPC]
    private void RPC_ChangeMenu(bool leftHand)
    {
      if (leftHand)
        ChangeHands(RightReferences, LeftReferences);
      else
        ChangeHands(LeftReferences, RightReferences);
    }

    private void ChangeHands(ControllerReferences toDisable, ControllerReferences toEnable)
    {
      _current = toEnable;

      // Every client reparents the menu so remote copies show it on the new hand, but only the
      // owner switches tools and menus.
      if (IsOwner)
      {
        toDisable.ToolsMenu.enabled = true;
        toEnable.ToolsMenu.enabled = false;
        toDisable.Manager.DisableTool(MenuTool);
        toEnable.Manager.EnableTool(MenuTool);
      }

      Attach(MenuTool.transform, toEnable.MenuSocket);
    }

    private void Attach(Transform t, Transform parent)
    {
      t.parent = parent;
      t.Zero();
    }
  }
}
