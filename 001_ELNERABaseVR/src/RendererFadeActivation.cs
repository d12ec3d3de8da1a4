/*
 * Fades a renderer in or out when the feature activation toggles, instead of switching it at once.
 * Awake records each material's alpha mode, alpha and z-write. Each fade makes the materials
 * transparent and tweens their alpha toward 0 or the recorded alpha, one material after another. A
 * version counter lets a newer fade end an older one partway through. The renderer is enabled
 * before a fade and disabled only after a fade-out finishes.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[AddComponentMenu("ELNERA/FeatureActivation/RendererFadeActivation")]
	public class RendererFadeActivation : BaseFeatureActivation
	{
		private class RendererFadeInfo
		{
			private Tween[] _tween;
			/// <summary>
			/// Raised by every Fade call; an older call that is still waiting sees the mismatch and
			/// returns.
			/// </summary>
			private int _fadeVersion;

			private Material[] Materials { get; }
			private SurfaceType[] Modes { get; }
			private float[] Opacity { get; }
			private bool[] ZWrites { get; }

			public RendererFadeInfo(Renderer renderer)
			{
				Material[] mats = renderer.materials;
				int matCount = mats.Length;

				Materials = new Material[matCount];
				Modes = new SurfaceType[matCount];
				Opacity = new float[matCount];
				ZWrites = new bool[matCount];
				_tween = new Tween[matCount];

				for (int i = 0; i < mats.Length; i++)
				{
					Material m = mats[i];
					Materials[i] = m;
					Modes[i] = m.GetAlphaMode();
					// The recorded alpha is the fade-in target: a material at 0.8 fades back to
					// 0.8, not to 1.
					Opacity[i] = m.color.a;
					ZWrites[i] = m.GetZWrite();
				}
			}

			public async UniTask Fade(bool fadeIn, float fadeTime)
			{
				int version = ++_fadeVersion;
				for (int i = 0; i < Materials.Length; i++)
				{
					// Killing the running tweens lets an older Fade's wait end, after which its
					// version check stops it.
					_tween[i].Kill();
				}

				for (int i = 0; i < Materials.Length; i++)
				{
					Material mat = Materials[i];
					mat.SetAlphaMode(SurfaceType.Transparent);
					mat.SetZWrite(ZWrites[i]);

					float target = fadeIn ? Opacity[i] : 0f;

					_tween[i] = mat.DOFade(target, fadeTime);

					// Materials fade in turn: with two materials and a 0.5 s fade time, a full
					// fade takes about 1 s.
					await UniTask.WaitUntil(() => _tween[i].IsComplete() || !_tween[i].active);

					if (version != _fadeVersion)
					{
						return;
					}

					if (fadeIn)
					{
						// The original mode is restored only after a fade-in; after a fade-out the
						// materials stay transparent.
						mat.SetAlphaMode(Modes[i]);
					}
				}
			}
		}

		[SerializeField]
		private float _fadeTime = 0.5f;

		private RendererFadeInfo _info;
		private Renderer _renderer;

		protected override void Awake()
		{
			base.Awake();

			_renderer = GetComponent<Renderer>();
			_info = new RendererFadeInfo(_renderer);
		}

		protected override async void SetActive(bool active)
		{
			// This stops the previous routine so it cannot disable the renderer after a newer
			// fade-in.
			StopAllCoroutines();
			StartCoroutine(SetActiveRoutine(active));
		}

		private IEnumerator SetActiveRoutine(bool active)
		{
			_renderer.enabled = true;

			yield return _info.Fade(active, _fadeTime).ToCoroutine();

			if (!active)
			{
				_renderer.enabled = false;
			}
		}
	}
}
