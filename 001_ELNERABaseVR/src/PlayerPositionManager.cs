/*
 * Teleports players across the network: TeleportAll sends an RPC whose receivers each teleport
 * their own local player through PlayerController.Owner. The TeleportPoint overloads just unpack a
 * point's position, rotation, mode and focus distance.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
  public class PlayerPositionManager : SingletonNetworkedBehaviour<PlayerPositionManager>
  {
    public void TeleportAll(TeleportPoint point)
    {
      TeleportAll(point.GetPosition(), point.GetRotation(), point.Mode, point.FocusDistance);
    }

    /// <summary>
    /// Teleport for all players
    /// </summary>
    /// <param name="self">Also teleport yourself</param>
    public void TeleportAll(Vector3 pos, Quaternion rot, BaseUnity.CameraPoseMode mode, float distance, bool self = false)
    {
      // With self false the caller stays put, since only the other clients receive the RPC.
      RPC("RPC_TeleportLocalPlayer", self ? RpcTarget.All : RpcTarget.Others, pos, rot, mode, distance);
    }

    public void LocalPlayerTeleport(TeleportPoint point)
    {
      LocalPlayerTeleport(point.GetPosition(), point.GetRotation(), point.Mode, point.FocusDistance);
    }

    /// <summary>
    /// Local player only
    /// </summary>
    public async void LocalPlayerTeleport(Vector3 pos, Quaternion rot, BaseUnity.CameraPoseMode mode, float distance)
    {
      // PlayerController.Owner must be set; the method is async void, so callers cannot await the
      // teleport or catch its exceptions.
      await PlayerController.Owner.DoTeleport(pos, rot, mode, distance);
    }

    [PunRPC]
    private void RPC_TeleportLocalPlayer(Vector3 pos, Quaternion rot, BaseUnity.CameraPoseMode mode, float distance) => LocalPlayerTeleport(pos, rot, mode, distance);
  }
}
