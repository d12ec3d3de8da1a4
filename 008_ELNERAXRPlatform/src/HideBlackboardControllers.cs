/*
 * Auto-hides a DisplayGroup of controls. Pointer movement, pointer release and media changes show
 * the group and start a timer that hides it after _hideTime seconds. While the pointer is held
 * down, the running timer is stopped and show requests are ignored, so the controls stay visible
 * until release. Every restart first stops all coroutines on this component, so only the latest
 * timer can fire.
 */
using System.Collections;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform {
    public class HideBlackboardControllers : MonoBehaviour {
        [SerializeField]
        private float _hideTime = 3f;
        [Inject]
        private CanvasScreen _canvasScreen;

        private DisplayGroup _displayGroup;
        private RectTransformPointerEvents _pointerEvents;
        private bool _pointerDown;
        
        private void Awake() {
            _displayGroup = GetComponentInChildren<DisplayGroup>();
            // Relies on _canvasScreen already being injected when Awake runs.
            _canvasScreen.Player.OnChangeMedia += OnChangeMedia;
            _pointerEvents = GetComponent<RectTransformPointerEvents>();
            _pointerEvents.OnPointerMove += () => ShowControllersTime(_hideTime);
            _pointerEvents.OnPointerUp += OnPointerUp;
            _pointerEvents.OnPointerDown += OnPointerDown;
            ShowControllers();
        }

        private void OnPointerDown() {
            _pointerDown = true;
            StopAllCoroutines();
        }
        
        private void OnPointerUp() {
            _pointerDown = false;
            ShowControllersTime(_hideTime);
        }

        private void OnChangeMedia(IMediaPlayback playback, IMedia media) {
            ShowControllersTime(_hideTime);
        }

        private void ShowControllersTime(float time) {
            if (_pointerDown) {
                return;
            }
            
            ShowControllers();
            StopAllCoroutines();
            HideControllers(time);
        }

        private void ShowControllers() {
            StopAllCoroutines();
            if (!_displayGroup.IsFullyVisible) {
                _displayGroup.Show();
            }
        }

        private void HideControllers(float time) {
            // An inactive object cannot start coroutines, so the group is hidden at once instead
            // of after the delay.
            if (!gameObject.activeInHierarchy) {
                _displayGroup.Hide();
                return;
            }
            
            IEnumerator r() {
                yield return new WaitForSeconds(time);
                _displayGroup.Hide();
            }
            
            StartCoroutine(r());
        }
    }
}
