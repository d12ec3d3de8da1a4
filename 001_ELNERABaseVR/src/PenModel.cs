/*
 * Visual pen model. It gives the pen its own material colour, scales the tip from a normalized
 * thickness, and moves the pen so its tip lands on a given point. Awake is guarded by _init, so
 * SetColor can call it lazily before Unity does without doing the setup twice.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class PenModel : MonoBehaviour
	{
		public float MinThickness = 1f;
		public float MaxThickness = 3f;
		public Transform TipJoint;
		public float DistanceToTip = 0.1f;
		public string ColorProperty = "_Color";
		private SkinnedMeshRenderer _penRenderer = default;
		private Material _colorMaterial = default;
		private bool _init;

		private void Awake()
		{
            if ( _init ) return;
            _init = true;
			_penRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			_penRenderer.materials[0] = Instantiate(_penRenderer.materials[0]);
			_colorMaterial = _penRenderer.materials[0];
		}

		public void SetColor(Color color)
		{
			if (_colorMaterial == null)
				Awake();

			_colorMaterial.SetColor(ColorProperty, color);
		}
		
		public void SetNormalizedThickness(float normThickness)
		{
			// Lerp clamps its input to the 0–1 range. With the defaults 1 and 3, an input of 0.5
			// gives 2, which scales the tip's x and y while z stays 1.
			var actual = Mathf.Lerp(MinThickness, MaxThickness, normThickness);
			TipJoint.localScale = new Vector3(actual, actual, 1);
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawRay(transform.position, transform.forward * DistanceToTip);
		}

		public void ConstrainTipPosition(Vector3 position)
		{
			// The tip sits DistanceToTip ahead along forward, as the gizmo draws it. Stepping the
			// root back by that amount puts the tip exactly at position; for example, with 0.1 the
			// root ends 0.1 behind the point.
			transform.position = position - transform.forward * DistanceToTip;
		}

		public void ResetPosition()
		{
			transform.localPosition = Vector3.zero;
		}
	}
}
