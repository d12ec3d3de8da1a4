/*
 * Periodically rescales the mesh object so it keeps a fixed share of the viewport camera's
 * vertical view, whatever its distance from the camera.
 */
using System.Collections;
using Zenject;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Simple script to keep on screen percentage
    /// </summary>
	public class ScaleToScreen : MonoBehaviour
    {
        public float ScreenPercentage = 0.05f;
        public float UpdatesPerSecond = 10;

        private float _height;

        private float _updateWaitTime;

        [Inject]
        private ViewportCameraInput _viewportCameraInput;

        private void Awake()
        {
            var mesh = GetComponent<MeshFilter>().sharedMesh;
            _height = mesh.bounds.size.y;

            // Computed once here, so later changes to UpdatesPerSecond have no effect; a value of
            // 10 gives a 0.1 second wait.
            _updateWaitTime = 1 / UpdatesPerSecond;
        }

        private void OnEnable()
        {
            StartCoroutine(this.UpdateScaleRoutine());
        }

        private IEnumerator UpdateScaleRoutine()
        {
            while (this.isActiveAndEnabled)
            {
                yield return new WaitForSeconds(_updateWaitTime);

                this.UpdateScale();
            }
        }

        private void UpdateScale()
        {
            var distance = Vector3.Distance(transform.position, _viewportCameraInput.transform.position);

            // 2·d·tan(fov/2) is the visible height at distance d, and dividing it by the mesh
            // height makes the mesh fill the view. For example, d 10, fov 60 and height 1 give
            // about 11.55, and times 0.05 that is about 0.58.
            var newScale = 2.0f * distance *
                           Mathf.Tan(_viewportCameraInput.CameraComponent.fieldOfView * 0.5f * Mathf.Deg2Rad) /
                           _height;

            newScale *= this.ScreenPercentage;

            this.transform.localScale = Vector3.one * newScale;
            
        }
    }
}
