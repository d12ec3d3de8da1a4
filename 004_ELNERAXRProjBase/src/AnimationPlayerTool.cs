/*
 * Drives a pooled AnimationPlayer from a serialized clip and loop flag. Enabling the component
 * opens and plays the clip, disabling it closes the player, and assigning a new clip closes the
 * player and then reopens it. The player is taken from the pool on first access of Player.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase {
	[LibraryId("AnimationPlayer")]
	[DefaultFolder("AnimationPlayer")]
	public class AnimationPlayerTool : LibraryObject {
		[SerializeField]
		private bool _loop = true;


		[SerializeField]
		private XRAnimation _clip;

		private AnimationPlayer _player;
		private bool _init = false;

		public XRAnimation Clip {
			get => _clip;
			set => Internal_SetClip(value);
		}

		public bool Loop {
			get => _loop;
			set {
				_loop = value;
				if (_player != null) {
					_player.Loop = value;
				}
			}
		}

		public AnimationPlayer Player {
			get {
				// The pool is asked only on the first access; later reads return the cached
				// player, even if that was null.
				if (!_init) {
					_player = SingletonBehaviour<AnimationPlayerPool>.Instance.Get();
				}
				_init = true;
				return _player;
			}
		}

		private void Internal_SetClip(XRAnimation clip) {
			Dispose();
			_clip = clip;
			Play();
		}

		private void OnEnable() {
			Play();
		}

		private void OnDisable() {
			Dispose();
		}

		private void Play() {
			if (_clip != null && isActiveAndEnabled) {
				Player.Open(_clip);
				Player.Loop = _loop;
				Player.Play();
			}
		}

		private void Dispose() {
			Player.Close();
		}
	}
}
