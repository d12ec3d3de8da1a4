/*
 * Wraps the required AudioSource as a poolable player. Its properties pass straight through to the
 * source, and the Target setter and LateUpdate keep the object at a followed transform. OnDispose
 * stops playback and clears the target and clip before the object returns to the pool.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase {
	/// <summary>
	/// Provides an interface to play audio in VR as a tool
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class AudioPlayer : PoolableObject {
		// The audio source we will modify
		private AudioSource _audioSource;

		private Transform _target = null;

		public Transform Target {
			get => _target;
			set {
				_target = value;
				if(!value.IsRefNull()) {
					transform.SetPositionAndRotation(value.position, value.rotation);
				}
			}
		}

		public float ClipLength {
			get { return _audioSource.clip.length; }
		}

		public float Time {
			get { return _audioSource.time; }
			// Clamped just below the clip end, so with a 2 s clip, setting 5 gives 1.9999 rather
			// than a time past the end.
			set { _audioSource.time = Mathf.Min(value, ClipLength - 0.0001f); }
		}

		public AudioClip Clip {
			get { return _audioSource.clip; }
			set { _audioSource.clip = value; }
		}

		public float Volume {
			get => _audioSource.volume;
			set => _audioSource.volume = value;
		}

		public bool Spatial {
			get => _audioSource.spatialize;
			set {
				_audioSource.spatialize = value;
				// A blend of 1 gives fully 3D positional sound and 0 plain 2D, so this flag
				// switches both settings together.
				_audioSource.spatialBlend = value ? 1 : 0;
			}
		}

		public float Pitch {
			get => _audioSource.pitch;
			set => _audioSource.pitch = value;
		}

		public bool IsPlaying {
			get { return _audioSource.isPlaying; }
		}

		#region Unity Life-Cycle

		void Awake() {
			_audioSource = GetComponent<AudioSource>();
			_audioSource.loop = false;
		}

		void LateUpdate() {
			if(!Target.IsRefNull() && Target.hasChanged) {
				transform.SetPositionAndRotation(Target.position, Target.rotation);
				// Clearing the flag means the player moves again only after the target itself
				// moves.
				Target.hasChanged = false;
			}
		}

		#endregion

		public void Play() {
			_audioSource.Play();
		}

		public void Pause() {
			_audioSource.Pause();
		}

		public void Stop() {
			_audioSource.Stop();
		}

		public override void OnDispose() {
			base.OnDispose();
			Stop();
			Target = null;
			Clip = null;
		}
	}
}
