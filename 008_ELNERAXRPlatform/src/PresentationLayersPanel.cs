/*
 * Shows the layers of the selected scene's NetLayerManager and offers bulk actions on them. On a
 * scene change, SetScene rebuilds the list with one row per layer and binds the cut-plane toggle
 * to the plane's state. The reset button delegates to the manager's XRLayerManagerResetter, and
 * each invert button flips one flag on every non-default layer. OnEnable forces a layout rebuild
 * one frame later.
 */
using System.Collections;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class PresentationLayersPanel : SceneSelectionComponent
    {
        public PresentationLayersListView LayersList;
        public Button ResetButton;
        public Toggle CutPlaneToggle;
        public Button InvertHideButton;
        public Button InvertXrayButton;
        public Button InvertCutPlaneButton;
        public Button InvertIndentifyButton;

        private NetLayerManager _layerManager;
        private RectTransform _transform;

        protected override void Awake()
        {
            _transform = GetComponent<RectTransform>();

            ResetButton.onClick.AddListener(ResetLayers);
            CutPlaneToggle.onValueChanged.AddListener(TogglePlane);

            InvertHideButton.onClick.AddListener(() => InvertFlags(XRLayerFlag.Hide));
            InvertXrayButton.onClick.AddListener(() => InvertFlags(XRLayerFlag.XRay));
            InvertCutPlaneButton.onClick.AddListener(() => InvertFlags(XRLayerFlag.CutPlane));
            InvertIndentifyButton.onClick.AddListener(() => InvertFlags(XRLayerFlag.Identify));

            // Buttons are wired before base.Awake, which calls SetScene at once if the
            // presentation is already initialized.
            base.Awake();
        }

        private void InvertFlags(XRLayerFlag flag)
        {
            foreach (var layer in _layerManager.Layers)
            {
                if (!layer.IsDefaultLayer())
                {
                    // XOR flips only the chosen bit: (Hide | XRay) ^ Hide gives XRay, and XRay ^
                    // Hide gives Hide | XRay.
                    _layerManager.SetFlags(layer.Id, layer.Flags ^ flag);
                }
            }
        }

        private void TogglePlane(bool on)
        {
            _layerManager.ToggleCutPlane(on);
        }

        protected override void SetScene(XRScene scene)
        {
            SetLayerManager(scene.GetComponent<NetLayerManager>());
        }

        private void SetLayerManager(NetLayerManager manager)
        {
            _layerManager = manager;
            // Old rows are cleared even when the new scene has no layer manager, which leaves the
            // list empty.
            LayersList.Clear();
            if (manager != null)
            {
                var plane = manager.CutPlane;
                // The toggle is set without notify, so mirroring the plane's state never calls
                // TogglePlane back.
                plane.OnToggle += _ => SetCutPlaneToggle();
                SetupLayerList();
                SetCutPlaneToggle();

                void SetCutPlaneToggle()
                {
                    CutPlaneToggle.SetIsOnWithoutNotify(plane.IsActive);
                }
            }
        }

        private void OnEnable()
        {
            StartCoroutine(FixLayoutRoutine());
        }

        private IEnumerator FixLayoutRoutine()
        {
            // Waits one frame, so the rebuild runs after the enable has finished this frame.
            yield return null;
            LayoutRebuilder.ForceRebuildLayoutImmediate(_transform);

        }

        private void SetupLayerList()
        {
            foreach (var layer in _layerManager.Layers)
            {
                LayersList.AddItem(layer.Id, _layerManager);
            }
        }

        private void ResetLayers()
        {
            _layerManager.GetComponent<XRLayerManagerResetter>().ResetToDefaults();
        }
    }
}
