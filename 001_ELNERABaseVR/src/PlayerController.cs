using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.BaseVR
{
  [DefaultExecutionOrder(-5)]
  public abstract class PlayerController : NetworkedBehaviour, IPlayerController, IInRoomCallbacks
  {
    public static UnityEvent<PlayerController> OnPlayerInstanced = new GenericEvent<PlayerController>();
    public static UnityEvent<PlayerController> OnPlayerDestroyed = new GenericEvent<PlayerController>();

    public static List<PlayerController> All = new List<PlayerController>();

    /// <summary>
    /// Get the player object owner by the local machine.
    /// </summary>
    public static PlayerController Owner { get; private set; }

    /// <summary>
    /// Unique ID of the player throughout the app.
    /// </summary>
    public int Id => NetView.ViewID;

    /// <summary>
    /// VR ID given when entering a room.
    /// </summary>
    public string OwnerId { get; private set; }

    public static TPlayer GetOwner<TPlayer>() where TPlayer : PlayerController
    {
      return (TPlayer) Owner;
    }

    public string UserName => NetView.Owner.NickName;

    public Camera Eye { get; private set; }
    public PlayerHead Head { get; private set; }

    public Transform EyeTransform { get; private set; }

    /// <summary>
    /// Duration in seconds until player is teleported
    /// </summary>
    public float TeleportDuration = 0.5f;

    [Inject]
    public void Constructor(PlayerHead head, Camera eye)
    {
      Eye = eye;
      Head = head;
      EyeTransform = eye.transform;
    }

    protected virtual void Awake()
    {
      OwnerId = PhotonNetwork.OfflineMode ? "Offline" : NetView.Owner.UserId;

      Debug.LogFormat("Player Connected [id={0} username={1}]", OwnerId, UserName);

      if (IsOwner)
      {
        Owner = this;
      }

      All.Add(this);
      OnPlayerInstanced?.Invoke(this);
      PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDestroy()
    {
      OnPlayerDestroyed.Invoke(this);
      All.Remove(this);
      PhotonNetwork.RemoveCallbackTarget(this);
    }

    public void OnPlayerLeftRoom(Player otherPlayer)
    {
      if (!PhotonNetwork.IsMasterClient)
      {
        return;
      }

      if (otherPlayer.UserId == OwnerId)
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// Teleport to a position while keeping the camera rotation
    /// </summary>
    /// <param name="position">Position to go to.</param>
    /// <returns></returns>
    public async UniTask DoTeleport(Vector3 position)
    {
      await DoTeleport(position, EyeTransform.rotation);
    }
    
    /// <summary>
    /// Teleport to a position and rotation using the default duration
    /// </summary>
    /// <param name="position">Position to go to.</param>
    /// <param name="rotation">Target camera rotation.</param>
    /// <param name="mode">Coordinate mode by which the target position should be reached.</param>
    /// <param name="distance">Target distance.</param>
    /// <returns></returns>
    public async UniTask DoTeleport(Vector3 position, Quaternion rotation, CameraPoseMode mode = CameraPoseMode.Focus,
      float distance = 1.0f)
    {
      await DoTeleport(position, rotation, TeleportDuration, mode, distance);
    }

    /// <summary>
    /// Teleport player to new position
    /// </summary>
    /// <param name="position">Position to go to</param>
    /// <param name="rotation">Target camera rotation</param>
    /// <param name="time">Time in seconds of the teleport</param>
    /// <param name="mode">Coordinate mode by which the target position should be reached.</param>
    /// <param name="distance">Target distance.</param>
    /// <returns></returns>
    public abstract UniTask DoTeleport(Vector3 position, Quaternion rotation, float time, CameraPoseMode mode = CameraPoseMode.Focus,
      float distance = 1.0f);

    public void OnPlayerEnteredRoom(Player newPlayer) { }

    public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }

    public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) { }
    public void OnMasterClientSwitched(Player newMasterClient) { }

    /// <summary>
    /// Find another <see cref="PlayerController"/> by player representation.
    /// </summary>
    /// <returns>The player instance of another player if found, null otherwise.</returns>
    public static PlayerController Find(Player ownerPlayer)
    {
      return All.FirstOrDefault(controller => controller.OwnerPlayer.ActorNumber == ownerPlayer.ActorNumber);
    }
  }
}
