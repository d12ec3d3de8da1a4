/*
 * Keeps props on a player's limbs in sync: Awake indexes the inspector Limbs by type, and AddProps
 * and RemoveProps send one buffered RPC per prop to all clients. Enums are cast to int for
 * transport and back on receipt, and buffering lets late joiners replay the same changes.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;

namespace ELNERA.BaseVR
{
  public class PlayerPropsManager : NetworkedBehaviour
  {
    private readonly Dictionary<LimbType, PlayerLimb> _limbs = new Dictionary<LimbType, PlayerLimb>();

    public PlayerLimb[] Limbs;

    private void Awake()
    {
      // Dictionary.Add throws if two limbs share a type.
      foreach (var limb in Limbs)  _limbs.Add(limb.Type, limb);
    }

    public bool IsUsingProps(PropsMap[] props)
    {
      // True only if every prop is in use on its limb, and true for an empty array; a limb type
      // missing from Limbs throws.
      return props.All(prop => _limbs[prop.Limb].IsUsingProp(prop.PropId, prop.Prop));
    }

    public void AddProps(PropsMap[] props)
    {
      foreach (var prop in props)
      {
        RPC("RPC_AddProp", RpcTarget.AllBuffered, prop.PropId, (int)prop.Limb, (int)prop.Prop);
      }
    }

    [PunRPC]
    private void RPC_AddProp(string id, int limbTypeInt, int propTypeInt)
    {
      var limb = (LimbType)limbTypeInt;
      var propType = (PropType)propTypeInt;
      _limbs[limb].AddProp(id, propType);
    }

    public void RemoveProps(PropsMap[] props)
    {
      foreach (var prop in props)
      {
        RPC("RPC_RemoveProp", RpcTarget.AllBuffered, prop.PropId, (int)prop.Limb, (int)prop.Prop);
      }
    }

    [PunRPC]
    private void RPC_RemoveProp(string id, int limbTypeInt, int propTypeInt)
    {
      var limb = (LimbType)limbTypeInt;
      var propType = (PropType)propTypeInt;
      _limbs[limb].RemoveProp(id, propType);
    }
  }
}
