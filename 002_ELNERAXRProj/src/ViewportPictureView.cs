/*
 * Lets the user capture a 512x512 screenshot from the viewport camera as the active scene's
 * preview image, recorded as an undoable command. After a capture, the preview panel slides into
 * view, stays for a while, then slides away using DOTween. The expand button toggles the panel
 * manually and flips its arrow. Both buttons are interactable only after a ProjectLoadedEvent and
 * until a ProjectUnloadedEvent.
 */
using System.Collections;
using ELNERA.BaseUnity;
using DG.Tweening;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class ViewportPictureView : MonoBehaviour
    {
        public Button ExpandButton;
        public Button SnapshotButton;
        public RectTransform PreviewContainer;
        public RawImage PreviewImage;

        /// <summary>
        /// Durations in seconds. VisibleTime is how long the panel stays shown after a snapshot,
        /// and ShowHideTime is the length of each slide.
        /// </summary>
        public float VisibleTime = 3;
        public float ShowHideTime = 1;

        private bool _expanded;
        
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private ViewportCameraInput _viewportCameraInput;
        [Inject] private IUndoManager _undo;
        [Inject] private IEventSystem _events;

        private float PreviewHeight => PreviewContainer.rect.height;

        private void Awake()
        {
            SnapshotButton.onClick.AddListener(TakeSnapshot);
            ExpandButton.onClick.AddListener(ToggleExpand);
            
            _events.AddListener<ProjectLoadedEvent>(SceneLoaded);
            _events.AddListener<ProjectUnloadedEvent>(_ => EnableButtons(false));
            EnableButtons(false);

            // Starts hidden, one panel height above its shown position. SetExpanded(true) moves it
            // to local y 0.
            PreviewContainer.localPosition = Vector3.up * PreviewHeight;
        }
        
        private void SceneLoaded(ProjectLoadedEvent projectLoaded)
        {
            EnableButtons(true);
            PreviewImage.texture = projectLoaded.Scene.PreviewImage;
        }

        private void EnableButtons(bool enable)
        {
            ExpandButton.interactable = SnapshotButton.interactable = enable;
        }
        
        private void TakeSnapshot()
        {
            StartCoroutine(TakeSnapshotRoutine());
        }

        private IEnumerator TakeSnapshotRoutine()
        {
            Texture2D texture = ScreenshotHelper.TakeScreenShot(_viewportCameraInput.CameraComponent, 512, 512);
            // The previous preview is kept so that undo can restore it.
            Texture2D old = _sceneManager.ActiveScene.PreviewImage;

            _undo.AddCommand(() => Set(texture), () => Set(old), true);
            
            void Set(Texture2D t)
            {
                PreviewImage.texture = t;
                _sceneManager.UpdatePreviewImage(t);
            }
            
            SetExpanded(true);

            // The wait includes the slide-in time, so the panel stays fully shown for VisibleTime.
            // With defaults, that is 1 + 3 = 4 seconds before collapsing, even if the user toggled
            // it meanwhile.
            yield return new WaitForSeconds(ShowHideTime + VisibleTime);
            
            SetExpanded(false);
        }

        private void ToggleExpand()
        {
            SetExpanded(!_expanded);
        }

        private void SetExpanded(bool expanded)
        {
            _expanded = expanded;
            TweenPosition(expanded ? 0f : PreviewContainer.rect.height, ShowHideTime);
            // The expand button is turned 180 degrees while the panel is shown, so its arrow
            // points the other way.
            ExpandButton.transform.localRotation = _expanded ? Quaternion.Euler(0f, 0f, 180f) : Quaternion.identity;
        }

        private void TweenPosition(float position, float time)
        {
            PreviewContainer.DOLocalMoveY(position, time);
        }
    }
}
