/*
 * Shows either an image or a video on a plane, chosen by Type. Both media objects are stored, but
 * only the one matching Type is opened in the shared MediaPlayer. Start caches the display
 * references, opens the current media, applies the type and applies the tint, and each enable
 * repeats the open one frame later. OpenMedia sizes the plane to the asset's aspect ratio and
 * restarts video, while the chroma key, colour and volume properties forward to the effect, the
 * mesh display and the video playback.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProjBase {
	[LibraryId("MediaPlane")]
	[DefaultFolder("MediaPlane")]
	public class MediaPlaneObject : LibraryObject {
		[SerializeField]
		private Color _imageColor = Color.white;

		[SerializeField]
		private float _volume = 1.0f;

		#region Fields

		[SerializeField, IgnoreField]
		private ChromaKey _chromaKeyEffect;

		[SerializeField, IgnoreField]
		private DisplayGroup _display;

		[SerializeField]
		private MediaPlayer _player;

		[SerializeField]
		private MediaType _type;

		private RectTransform _displayTransform;
		private MeshDisplay _meshDisplay;

		#endregion

		#region SerializePrfoerties

		public bool ChromaKey {
			get => _chromaKeyEffect.Enabled;
			set => _chromaKeyEffect.Enabled = value;
		}

		public Color ChromaKeyColor {
			[UsedImplicitly]
			get => _chromaKeyEffect.Color;
			set => _chromaKeyEffect.Color = value;
		}

		public Color ImageColor {
			[UsedImplicitly]
			get => _imageColor;
			set => SetImageColor(value);
		}

		public float Hue {
			[UsedImplicitly]
			get => _chromaKeyEffect.Hue;
			set => _chromaKeyEffect.Hue = value;
		}

		public float Saturation {
			[UsedImplicitly]
			get => _chromaKeyEffect.Saturation;
			set => _chromaKeyEffect.Saturation = value;
		}

		public float Brightness {
			[UsedImplicitly]
			get => _chromaKeyEffect.Brightness;
			set => _chromaKeyEffect.Brightness = value;
		}

		public MediaType Type {
			get => _type;
			set => Internal_SetMediaType(value);
		}

		public MediaObject Video {
			[UsedImplicitly]
			get => GetMedia(MediaType.VIDEO);
			set {
				SetMedia(MediaType.VIDEO, value);
				// The video is opened only when it is the displayed slot, that is, when Type is
				// anything other than IMAGE.
				if (_type != MediaType.IMAGE) {
					OpenMedia(value);
				}
			}
		}

		public MediaObject GetMedia(MediaType mediaType) {
			// Every type other than IMAGE reads the video slot, while SetMedia ignores any type it
			// has no case for.
			return mediaType == MediaType.IMAGE ? _image : _video;
		}

		public void SetMedia(MediaType mediaType, MediaObject media) {
			switch (mediaType) {
				case MediaType.IMAGE:
					_image = (ImageMediaObject) media;
					break;
				case MediaType.VIDEO:
					_video = (VideoMediaObject) media;
					break;
			}
		}

		[SerializeField]
		private ImageMediaObject _image;

		[SerializeField]
		private VideoMediaObject _video;

		public MediaObject Image {
			[UsedImplicitly]
			get => GetMedia(MediaType.IMAGE);
			set {
				SetMedia(MediaType.IMAGE, value);
				if (_type == MediaType.IMAGE) {
					OpenMedia(value);
				}
			}
		}

		public float Volume {
			get => _volume;
			set => Internal_UpdateVolume(value);
		}

		#endregion

		#region MonoBehavior Cycle

		private void Start() {
			_meshDisplay = GetComponentInChildren<MeshDisplay>();
			_displayTransform = _display.transform as RectTransform;

			OpenMedia(GetMedia(_type));
			Internal_SetMediaType(_type);
			SetImageColor(_imageColor);
		}

		#endregion

		private void Internal_SetMediaType(MediaType mediaType) {
			_type = mediaType;
			var media = GetMedia(mediaType);
			if (media != null) {
				_player.Open(media.Asset);
			}
			else {
				_player.Dispose();
			}

			if (mediaType == MediaType.VIDEO) {
				PlayVideo();
			}
		}

		private void Internal_UpdateVolume(float value) {
			// Stored even when no video playback exists, so PlayVideo applies it the next time
			// video starts.
			_volume = value;
			var videoPlayer = GetVideoPlayer();
			if (videoPlayer != null) {
				videoPlayer.Volume = _volume;
			}
		}

		private VideoPlayback GetVideoPlayer() {
			VideoPlayback videoPlayback = null;
			if(_type == MediaType.VIDEO)
			{
				videoPlayback = _player.GetPlayback<VideoPlayback>();
				if (videoPlayback != null) {
					// Side effect: every video playback lookup hands the mesh display's current
					// material to the chroma key effect, so keying acts on the material the video
					// is drawn with.
					_chromaKeyEffect.Mat = _meshDisplay.Material;
				}	
			}	
			return videoPlayback;
		}

		private void SetImageColor(Color color) {
			_imageColor = color;
			_meshDisplay.SetColor(color);
		}

		private void OpenMedia(MediaObject media) {
			// Stores the media in the slot of the current Type, which need not be the slot the
			// caller set. This happens before any early return, so an inactive object still keeps
			// it.
			SetMedia(Type, media);
			if (!gameObject.activeInHierarchy) {
				return;
			}

			if (_display.IsFullyHidden) {
				_display.Show();
			}

			if (media == null) {
				return;
			}

			var asset = media.Asset;
			if (_player.Open(asset)) {
				if (asset is IDisplayableMedia dm) {
					var aspect = dm.GetAspectRatio();
					var size = _displayTransform.sizeDelta;
					// Height follows width divided by aspect: a plane 1.6 wide showing a 16:9
					// asset becomes 0.9 tall.
					size.y = size.x / aspect;
					_displayTransform.sizeDelta = size;
				}
			}

			if (_type == MediaType.VIDEO) {
				PlayVideo();
			}
		}

		private async void OnEnable() {
			// Deferred by one Update frame; because the method is async void, nothing awaits this
			// delay.
			await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
			OpenMedia(GetMedia(_type));
		}

		private void OnDisable() {
			if (_type == MediaType.VIDEO) {
				StopVideo();
			}
		}

		private void StopVideo() {
			var videoPlayer = GetVideoPlayer();
			if (videoPlayer != null) {
				videoPlayer.Stop();
			}
		}

		private void PlayVideo() {
			var videoPlayer = GetVideoPlayer();
			if (videoPlayer != null) {
				// Stopping first and then applying the stored volume makes each call begin from
				// stopped playback at the current Volume.
				videoPlayer.Stop();
				videoPlayer.Volume = Volume;
				videoPlayer.Play();
			}
		}
	}
}
