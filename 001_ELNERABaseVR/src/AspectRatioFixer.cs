using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(RawImage))]
	[RequireComponent(typeof(AspectRatioFitter))]
	public class AspectRatioFixer : MonoBehaviour
	{
		private RawImage _rawImage;
		private AspectRatioFitter _ratioFitter;

		private void Awake()
		{
			_rawImage = GetComponent<RawImage>();
			_ratioFitter = GetComponent<AspectRatioFitter>();
		}

		// NOTE: We use fixed update to decouple ourselves from the camera's frame rate
		private void FixedUpdate()
		{
			var cameraTexture = _rawImage.texture;
			if (cameraTexture == null)
			{
				// Nothing to render yet
				return;
			}

			var width = cameraTexture.width;
			var height = cameraTexture.height;

			// For example, a 1280 by 720 texture gives about 1.78.
			var ratio = (float)width / height;
			_ratioFitter.aspectRatio = ratio;
		}
	}
}
