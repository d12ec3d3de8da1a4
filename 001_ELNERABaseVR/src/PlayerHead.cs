/*
 * Drives a player's head object: it shows the username, makes the owner's head follow its eye
 * transform, hides other heads while the local head overlaps them, and swaps the head model for a
 * video surface when the user's camera is on. NetworkStart does the one-time setup; on remote
 * copies it destroys the eye object, and on the owner it moves the head to its own layer. Video is
 * toggled from the owner through buffered RPCs, so clients that join later get the same state.
 * _isCamOn, set by those RPCs, decides how SetVisible treats the renderers.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.BaseVR
{
  public class PlayerHead : NetworkedBehaviour
  {
    [FormerlySerializedAs("_videoOutputGO")]
    public GameObject VideoOutputContainer;
    public TextMeshPro NameText;
    [SerializeField] private int _cameraVideoFPS = 10;

    /// <summary>
    /// Layer name applied recursively to the owner's own head only.
    /// </summary>
    public string OwnerHeadLayer = "OwnerHead";
    public bool ShowName = true;

    private IPlayerController _player;
    private ICallService _callService;

    private Renderer[] _renderers;
    private agora_gaming_rtc.VideoSurface _videoSurface;
    private bool _isCamOn;

    private Transform _eyeTransform;

    [Inject]
    public void Constructor(IPlayerController playerController, ICallService callService)
    {
      _player = playerController;
      _callService = callService;
    }

    private void Awake()
    {
      // Gathered including inactive children, so visibility changes reach every renderer under the
      // head.
      _renderers = GetComponentsInChildren<Renderer>(includeInactive: true);
      _videoSurface = GetComponentInChildren<agora_gaming_rtc.VideoSurface>(includeInactive: true);
    }

    protected override void NetworkStart()
    {
      base.NetworkStart();

      var username = _player.UserName;
      // An empty name turns name display off, and NameText then gets an empty string.
      if (string.IsNullOrEmpty(username))
      {
        ShowName = false;
      }

      if (NameText != null)
      {
        NameText.text = ShowName ? username : string.Empty;
      }

      _eyeTransform = _player.EyeTransform;
      if (!IsOwner)
      {
        // Disable camera
        Destroy(_eyeTransform.gameObject);
        return; // Don't do anything if not owner
      }

      transform.SetLayerRecursivelly(LayerMask.NameToLayer(OwnerHeadLayer));
    }

    protected override void Update()
    {
      base.Update();

      if (!IsOwner)
        return; // Don't do anything if not owner

      // Copies the eye pose every frame; _eyeTransform is assigned only in NetworkStart.
      transform.position = _eyeTransform.position;
      transform.rotation = _eyeTransform.rotation;
    }

    private void OnTriggerEnter(Collider other)
    {
      CheckHeadCollision(other, enter: true);
    }

    private void OnTriggerExit(Collider other)
    {
      CheckHeadCollision(other, enter: false);
    }

    private void CheckHeadCollision(Collider other, bool enter)
    {
      if (!IsOwner)
        return; // Don't do anything if not owner

      // Only colliders sharing this object's tag count as heads, and each is expected to carry a
      // PlayerHead.
      bool sameTag = other.MatchTag(tag);
      if (!sameTag)
        return;

      PlayerHead otherHead = other.GetComponent<PlayerHead>();
      // Entering hides the other head; exiting shows it again.
      otherHead.SetVisible(!enter);
    }

    public void SetVisible(bool visible)
    {
      // With the camera off, every renderer follows visible and the video container stays
      // inactive.
      if (!_isCamOn)
      {
        foreach (var r in _renderers)
        {
          r.enabled = visible;
        }
        VideoOutputContainer.SetActive(false);
      }
      else
      {
        // With the camera on, showing only re-enables the name and the video container; the other
        // renderers stay hidden as RPC_EnableVideo left them.
        if (visible)
        {
          NameText.renderer.enabled = true;
          VideoOutputContainer.SetActive(true);
        }
        else
        {
          foreach (var r in _renderers)
          {
            r.enabled = false;
          }
          VideoOutputContainer.SetActive(false);
        }
      }
    }

    public void SetVisibleWithoutName(bool isVisible)
    {
      var nameRenderer = NameText.GetComponent<Renderer>();

      // The name renderer is skipped, so the name keeps its current state.
      foreach (Renderer r in _renderers.Where(r => r != nameRenderer))
      {
        r.enabled = isVisible;
      }
    }

    public void ToggleUserVideoCamera(bool enable)
    {
      if (!enable)
      {
        // AllBuffered includes the sender and is replayed to clients that join later.
        RPC("RPC_DisableVideo", RpcTarget.AllBuffered);
        return;
      }

      // Called directly so the owner's own surface gets "0", while remote copies receive the real
      // uid below.
      RPC_EnableVideo("0");
      RPC("RPC_EnableVideo", RpcTarget.OthersBuffered, _callService.LocalUid.ToString());
    }

    [PunRPC]
    private void RPC_EnableVideo(string userIdString)
    {
      // uint.Parse throws on a non-numeric string.
      uint userId = uint.Parse(userIdString);

      VideoOutputContainer.SetActive(true);
      _isCamOn = true;
      _videoSurface.SetGameFps(Convert.ToUInt32(_cameraVideoFPS));
      _videoSurface.SetEnable(true);
      _videoSurface.SetForUser(userId);
      SetVisibleWithoutName(false);
    }

    [PunRPC]
    private void RPC_DisableVideo()
    {
      _isCamOn = false;
      _videoSurface.SetEnable(false);
      VideoOutputContainer.SetActive(false);
      // With _isCamOn now false, SetVisible(true) re-enables every renderer.
      SetVisible(true);
    }
  }
}
