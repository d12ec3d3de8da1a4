/*
 * Shows shared media on a world-space canvas and keeps every client in step through Photon RPCs.
 * PlayMedia and Show or Hide send the change to every client, and visibility is buffered for
 * players who join later. A non-owner asks the owner for the current media once the network
 * starts, and the owner replies to that sender alone. When shown, the screen is placed in front of
 * the local player's eyes, stepped until its box no longer overlaps the collision layer, and the
 * result is sent to the owner. A broadcast camera sized to the canvas follows visibility and
 * aspect changes.
 */
using System;
using System.IO;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using CanBeNullAttribute = JetBrains.Annotations.CanBeNullAttribute;

namespace ELNERA.BaseVR
{

    public class CanvasScreen : NetworkedBehaviour
    {
        public float PlayerDistance = 3f;
        public BroadcastCamera BroadcastCamera;
        /// <summary>
        /// Subfolder name passed on to FileUtils under the user's Pictures folder and "XRProj" when
        /// saving snapshots.
        /// </summary>
        public string ScreenshotsFolder = string.Empty;
        public UnityEvent<bool> OnChangeVisibility { get; } = new GenericEvent<bool>();
        public UnityEvent<MediaChangedArgs> OnMediaChanged { get; } = new GenericEvent<MediaChangedArgs>();

        public bool IsVisible { get; private set; }
        [CanBeNull] public string CurrentMediaId { get; private set; }
        [CanBeNull] public string CurrentMediaSource { get; private set; }
        public MediaPlayer Player => _player;

        public RenderTexture BroadcastTexture => BroadcastCamera.Texture;

        [SerializeField]
        private MediaPlayer    _player;
        
        [SerializeField]
        private LayerMask _collisionLayer;
        
        [Inject]
        private MediaManager _mediaManager;
        [Inject]
        private LazyInject<IPlayerController> _lazyPlayerController;
        
        private Canvas        _canvas;
        private Transform _transform;
        private BoxCollider   _collider;
        /// <summary>
        /// Component on the canvas whose SetVisible receives every visibility change made in
        /// RPC_SetVisible.
        /// </summary>
        private DisplayGroup _display;

        private RectTransform _canvasRect;

        /// <summary>
        /// Playback whose OnChangePlayState is hooked, set only when an opened playback is
        /// networked and playable; it is paused on hide.
        /// </summary>
        private IPlayablePlayback _playable;
        
        /// <summary>
        /// Canvas sizeDelta captured in Awake, before any aspect change, so ResetAspect can restore
        /// it and SetAspect always scales from its height.
        /// </summary>
        private Vector2 _defaultSize;

        /// <summary>
        /// One-slot buffer shared by all instances for the overlap test, so the count it returns is
        /// only ever 0 or 1.
        /// </summary>
        private static readonly Collider[] Colliders = new Collider[1];

        private void Awake()
        {
            _collider = GetComponent<BoxCollider>();
            _canvas = GetComponentInChildren<Canvas>();
            _canvasRect = _canvas.GetRectTransform();
            // Must run before SetAspect is ever called, since both aspect methods read this value.
            _defaultSize = _canvasRect.sizeDelta;
            _display = _canvas.GetComponent<DisplayGroup>();
            _transform = transform;
        }

        protected override void Start()
        {
            base.Start();
            BroadcastCamera.AdjustCameraSize(_canvasRect, .35f);
        }

        protected override void NetworkStart()
        {
            // Media changes are sent with RpcTarget.All and are not buffered, so a player who
            // joins later must ask the owner directly.
            if (!IsOwner)
                RPCToOwner(nameof(RPC_RequireState));
        }

        [PunRPC]
        private void RPC_RequireState(PhotonMessageInfo info)
        {
            // With no media opened yet nothing is sent and the requester keeps its own empty
            // state.
            if (!string.IsNullOrEmpty(CurrentMediaId))
            {
                var sender = info.Sender;
                RPC(nameof(RPC_PlayMedia), sender, CurrentMediaSource, CurrentMediaId);

                if (_player.CurrentPlayback is INetworkPlayback networkPlayback)
                {
                    // Playback position and similar state travel separately, after the media has
                    // been opened on the requester.
                    networkPlayback.SendStateTo(sender);
                }
            }
        }

        [PunRPC]
        private void RPC_ReceiveState(string sourceId, string mediaId)
        {
            RPC_PlayMedia(sourceId, mediaId);
        }

        protected override void Reset()
        {
            base.Reset();
            _collisionLayer = LayerMask.GetMask("Interactable");
        }

        public void AdjustToScreenAspect()
        {
            var aspect = (float)Screen.width / Screen.height;
            SetAspect(aspect);
        }

        public void ResetAspect()
        {
            var aspect = _defaultSize.x / _defaultSize.y;
            SetAspect(aspect);
        }

        private void SetAspect(float aspect)
        {
            // Height is kept and width follows the aspect: a default of 100x50 on a 1920x1080
            // screen (aspect 1.78) becomes about 178x50.
            var newSize = new Vector2(_defaultSize.y * aspect, _defaultSize.y);
            _canvasRect.sizeDelta = newSize;
            
            // The camera is resized after every aspect change so the broadcast texture keeps
            // matching the new canvas shape.
            BroadcastCamera.AdjustCameraSize(_canvasRect, .35f);
        }

        /// <summary>
        /// Doesn't spawn a screenshot contained with this object square, but instead try to approximate the appearance
        /// of the displayed screen for the player.
        /// </summary>
        public string SaveSnapshot(string fileName)
        {
            // A file with the same name in this folder is overwritten by WriteAllBytes.
            var folderAddress = FileUtils.GetSpecialFolder(Environment.SpecialFolder.MyPictures, "XRProj", ScreenshotsFolder);
            var data = ScreenshotHelper.TakeScreenShot(_canvas, .1f).EncodeToJPG();
            var filePath = Path.Combine(folderAddress, fileName + ".jpg");
            File.WriteAllBytes(filePath, data);

            return filePath;
        }
        
        /// <summary>
        /// Play a media in a media source.
        /// Will show self if hidden
        /// </summary>
        public void PlayMedia(string sourceId, string mediaId)
        {
            if (!IsVisible)
            {
                // Show runs first, so the screen is positioned and made visible before the media
                // RPC goes out.
                Show();
            }

            RPC(nameof(RPC_PlayMedia), RpcTarget.All, sourceId, mediaId);
        }
        
        public void Show()
        {
            AdjustPosition(); // auto set the position
            Internal_SetVisibility(true);
            BroadcastCamera.EnableRender(true);
        }

        public void Hide()
        {
            Internal_SetVisibility(false);
            BroadcastCamera.EnableRender(false);
        }

        /// <summary>
        /// Set the visibility for all players
        /// </summary>
        private void Internal_SetVisibility(bool visible)
        {
            // AllBuffered lets players who join later receive the latest visibility when they
            // connect.
            RPC(nameof(RPC_SetVisible), RpcTarget.AllBuffered, visible);
        }

        private void AdjustPosition()
        {
            // The player controller is resolved lazily, here on the first Show, not when the
            // screen is created.
            var eyeTransform = _lazyPlayerController.Value.EyeTransform;

            var position = eyeTransform.position;
            var direction = eyeTransform.forward;
            // Flattened so the screen stays upright when the player looks up or down; looking
            // straight down or up falls back to the head's up axis.
            direction.y = 0;
            if (direction == Vector3.zero)
            {
                direction = eyeTransform.forward.y < 0 ? eyeTransform.up : -eyeTransform.up;
                direction.y = 0;
            }
            direction.Normalize();
            
            _transform.position = position + direction * PlayerDistance;
            _transform.rotation = Quaternion.LookRotation(-direction, Vector3.up);
            
            // Increase distance until there's no collision in overlap test
            int inside;
            // The loop ends on the first pass that finds no overlap, and the 0.1-unit step along
            // direction is applied on that pass as well.
            do
            {
                inside = Physics.OverlapBoxNonAlloc(
                    _transform.TransformPoint(_collider.center),
                    _collider.size/2,
                    Colliders,
                    _transform.rotation,
                    _collisionLayer);
                
                _transform.position -= direction * .1f;
            } while (inside != 0);
            
            // Set owner position and orientation
            RPCToOwner("RPC_OwnerSetTransformation", _transform.position, _transform.rotation);
        }

        [PunRPC]
        private void RPC_OwnerSetTransformation(Vector3 position, Quaternion rotation)
        {
            _transform.SetPositionAndRotation(position, rotation);
        }
        
        [PunRPC]
        private void RPC_SetVisible(bool visible)
        {
            IsVisible = visible;
            _display.SetVisible(visible);
            // The collider follows visibility so a hidden screen takes no part in physics queries.
            _collider.enabled = visible;
            OnChangeVisibility.Invoke(visible);
            
            // Pause current video if hiding
            if (!visible)
                _playable?.Pause();
        }

        [PunRPC]
        private void RPC_PlayMedia(string sourceId, string mediaId)
        {
            var source = _mediaManager.GetMediaSource(sourceId);
            var media = source.Get(mediaId);

            // If Open fails, the current media id, source and event stay unchanged.
            if (_player.Open(media))
            {
                if (_playable != null)
                {
                    // The handler is detached from the previous playable before any new one is
                    // hooked, so a replaced playback no longer drives visibility.
                    _playable.OnChangePlayState -= OnChangePlayState;
                }
                
                if (_player.CurrentPlayback is INetworkedPlayablePlayback playable)
                {
                    _playable = playable;
                    playable.LocalPlay();
                    _playable.OnChangePlayState += OnChangePlayState;
                }
                
                CurrentMediaId = mediaId;
                CurrentMediaSource = sourceId;
                OnMediaChanged.Invoke(new MediaChangedArgs(sourceId, mediaId));
            }
        }

        private void OnChangePlayState(PlayState state)
        {
            // A stop while hidden makes the screen visible again on this client only, through a
            // direct call rather than an RPC.
            if (state == PlayState.Stopped && !IsVisible)
            {
                RPC_SetVisible(true);
            }
        }
    }
}
