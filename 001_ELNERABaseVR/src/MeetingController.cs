/*
 * Runs meeting actions in a networked room: checking and passing on authority, teleporting remote
 * players to the local player, turning their tools on or off, blocking their audio or video, and
 * projecting one participant's camera onto a shared canvas screen. The public methods run on the
 * caller and send Photon RPCs either to the owner of the target player or to all others. Each
 * receiver's copy of this component then handles the RPC locally, through its injected call
 * services or its own player references. Those player references are captured when the locally
 * owned PlayerController is instanced, so teleport and tool RPCs depend on that having happened
 * first.
 */
using System;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
  public class MeetingController : NetworkedBehaviour, IMeetingController
  {
    /// <summary>
    /// Radius handed to TeleportUtils when spaced teleports arrange players around the owner's eye.
    /// </summary>
    [SerializeField] private float _radialDistance = 1f;

    [Inject]
    private ICallService _callService;

    [Inject]
    private ICallServiceVideo _callServiceVideo;

    [Inject]
    private CanvasScreen _canvasScreen;

    /// <summary>Action occurrs when the authority of the meeting changes</summary>
    public event Action<bool> OnAuthorityChange;

    /// <summary>
    /// Set only from the locally owned player in OnPlayerInstanced; RemoteTeleport reads its eye
    /// and RPC_Teleport moves it.
    /// </summary>
    private PlayerController _owner;
    private RemoteToolEnabler _enabler;

    /// <summary>
    /// Player whose camera was last projected; its video is dropped back to low quality before a
    /// new projection or a turn-off.
    /// </summary>
    [CanBeNull]
    private PlayerController _previousPlayerProjection;

    private void Awake()
    {
      // Subscribes here and unsubscribes in OnDestroy, so the static event keeps no reference to a
      // destroyed controller.
      PlayerController.OnPlayerInstanced.AddListener(OnPlayerInstanced);
    }

    private void OnDestroy()
    {
      PlayerController.OnPlayerInstanced.RemoveListener(OnPlayerInstanced);
    }

    /// <summary>
    /// Offline mode always counts as authority; otherwise the current room's state decides.
    /// </summary>
    public bool HasAuthority() => PhotonNetwork.OfflineMode || MeetingUtils.CheckAuthority(PhotonNetwork.CurrentRoom);

    /// <summary>Transfers the authority to another player</summary>
    public void TransferAuthority(PlayerController newOwner)
    {
      // Only the current authority may hand it over.
      if (!HasAuthority())
        throw new InvalidOperationException("You cannot transfer the authority because you don't have it!");

      var player = newOwner.NetView.Owner;
      MeetingUtils.ChangeAuthority(PhotonNetwork.CurrentRoom, player);
      // AllViaServer also reaches the sender, so every client raises OnAuthorityChange with its
      // own HasAuthority result.
      RPC("RPC_AuthorityChanged", RpcTarget.AllViaServer);
    }

    private void OnPlayerInstanced(PlayerController player)
    {
      // Only the local player's instance is kept; instances of remote players are ignored.
      if (!player.IsOwner)
      {
        return;
      }
      _enabler = player.GetComponent<RemoteToolEnabler>();
      _owner = player;
    }

    /// <summary>Teleport a player to the local player's position</summary>
    /// <param name="target">
    /// Player to teleport, if null, all remote players will be teleported
    /// </param>
    /// <param name="spaced">Whether the player should be spaced a bit from the owner</param>
    public void RemoteTeleport([CanBeNull] PlayerController target, bool spaced = false)
    {
      Transform originEye = _owner.EyeTransform;
      Vector3 targetPosition = originEye.position;
      Quaternion targetRotation = originEye.rotation;
      int count = 0;
      var players = PlayerController.All;

      // Everyone except the owner, used as the ring size for spaced positions.
      int totalPlayerCount = players.Count - 1;

      foreach (var player in players)
      {
        if (player.IsOwner)
          continue;

        if (target == null || target == player)
        {
          if (spaced)
          {
            // count++ gives each matched player its own slot, e.g. with 4 players the 3 remote
            // ones get slots 0, 1 and 2; without spacing, all land on the owner's eye pose.
            TeleportUtils.GetTeleportPosition(originEye, playerCount: totalPlayerCount, count++, _radialDistance, out targetPosition, out targetRotation);
          }

          RemoteTeleport(player, targetPosition, targetRotation);
        }
      }
    }

    public void EnableTool(PlayerController player, string toolId, bool isOn)
    {
      // Goes only to that player's owner, whose component toggles the tool on its own enabler.
      RPC("RPC_EnableTool", player.NetView.Owner, toolId, isOn);
    }

    public bool IsSpeaking(PlayerController player)
    {
      return player.GetComponentInChildren<XRVoicePlayer>().IsSpeaking;
    }

    public void BlockUserAudio([CanBeNull] PlayerController player, bool isOn)
    {
      // A null player blocks everyone except the sender.
      if (player != null)
        RPC("RPC_BlockUserAudio", player.NetView.Owner, isOn);
      else
        RPC("RPC_BlockUserAudio", RpcTarget.Others, isOn);
    }

    public void BlockUserVideo([CanBeNull] PlayerController player, bool isOn)
    {
      if (player != null)
        RPC("RPC_BlockUserVideo", player.NetView.Owner, isOn);
      else
        RPC("RPC_BlockUserVideo", RpcTarget.Others, isOn);
    }

    /// <summary>
    /// Projects  a player camera on the screen so that all players can see
    /// </summary>
    public void ProjectUserCamera([CanBeNull] PlayerController player, bool isOn)
    {
      if (player == null)
        return;

      // The Agora uid as a string selects which user camera the canvas shows, and is compared
      // again when turning off.
      string playerId = player.GetComponentInChildren<XRVoicePlayer>().AgoraUid.ToString();

      // Lowers the last projected player's quality first, so at most the newly projected player is
      // asked for high quality.
      if (_previousPlayerProjection != null)
      {
        RPC("RPC_SetUserVideoQuality", _previousPlayerProjection.NetView.Owner, false);
      }

      if (isOn)
      {
        _previousPlayerProjection = player;
        _canvasScreen.PlayMedia(UserCameraMediaSource.ID, playerId);
        RPC("RPC_SetUserVideoQuality", player.NetView.Owner, true);
      }
      else
      {
        // Hides the screen only if it still shows this player's camera, so turning off someone not
        // projected leaves another projection alone.
        if (_canvasScreen.CurrentMediaSource == UserCameraMediaSource.ID && _canvasScreen.CurrentMediaId == playerId)
        {
          _canvasScreen.Hide();
          RPC("RPC_SetUserVideoQuality", player.NetView.Owner, false);
        }
      }
    }

    private void RemoteTeleport(PlayerController player, Vector3 targetPosition, Quaternion targetRotation)
    {
      RPC("RPC_Teleport", player.NetView.Owner, targetPosition, targetRotation);
    }

    [PunRPC]
    private void RPC_BlockUserAudio(bool disable)
    {
      _callService.BlockAudio(disable);
    }

    [PunRPC]
    private void RPC_BlockUserVideo(bool disable)
    {
      _callServiceVideo.BlockVideo(disable);
    }

    [PunRPC]
    private void RPC_EnableTool(string toolId, bool isOn)
    {
      // Runs on the receiving client and uses its own local player's enabler.
      _enabler.SetEnabled(toolId, isOn);
    }
    
    [PunRPC]
    private void RPC_Teleport(Vector3 position, Quaternion rotation)
    {
      _owner.DoTeleport(position, rotation, default(CameraPoseMode));
    }

    [PunRPC]
    private void RPC_AuthorityChanged()
    {
      // Each client reports its own authority state, not the sender's.
      OnAuthorityChange?.Invoke(HasAuthority());
    }
    
    [PunRPC]
    private void RPC_SetUserVideoQuality(bool isHighQuality)
    {
      VideoQuality quality = isHighQuality ? VideoQuality.High : VideoQuality.Low;
      _callServiceVideo.SetVideoQuality(quality);
    }
  }
}
