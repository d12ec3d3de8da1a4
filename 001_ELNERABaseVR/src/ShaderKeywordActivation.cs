/*
 * Turns a shader keyword on or off on one material slot of the attached renderer when the feature
 * is toggled.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(Renderer))]
	[AddComponentMenu("ELNERA/FeatureActivation/ShaderKeywordActivation")]
	public class ShaderKeywordActivation : BaseFeatureActivation
	{
		[SerializeField]
		private string _keyword = "_EMISSION";

		[SerializeField]
		private int _materialIndex;

		private Renderer _renderer;

		protected override void Awake()
		{
			base.Awake();

			_renderer = GetComponent<Renderer>();
		}

		protected override void SetActive(bool active)
		{
			// sharedMaterials edits the material asset itself, so every renderer using that
			// material sees the change.
			Material m = _renderer.sharedMaterials[_materialIndex];
			if (active)
			{
				m.EnableKeyword(_keyword);
			}
			else
			{
				m.DisableKeyword(_keyword);
			}
		}
	}
}
