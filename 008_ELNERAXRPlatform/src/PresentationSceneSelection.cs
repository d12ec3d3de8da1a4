/*
 * Two scene-selection helpers. SceneSelectionComponent lets a subclass react to the presentation's
 * selected scene. Its Awake subscribes to selection changes and, if the presentation is already
 * initialized, applies the current scene at once. SceneSelectionDropdown lists the scenes as
 * dropdown options and sends the user's choice back as the selection.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public abstract class SceneSelectionComponent : MonoBehaviour
    {
        [Inject]
        private PresentationScene _scene;

        protected abstract void SetScene(XRScene scene);

        protected virtual void Awake()
        {
            _scene.OnChangeSelection.AddListener((int index, XRScene scene) => SetScene(scene));
            if (_scene.Initialized)
            {
                SetScene(_scene.SelectedScene);
            }
        }
    }

    public class SceneSelectionDropdown : BaseUISceneSelection
    {
        [SerializeField]
        private TMP_Dropdown _dropdown;

        private RectTransform _rect;

        protected override void Start()
        {
            base.Start();

            _rect = GetComponent<RectTransform>();
            _dropdown.onValueChanged.AddListener((int index) => ItemSelected(index, true));
        }

        protected override void OnSelected(int index, XRScene scene)
        {
            // Setting the value without notify stops the mirrored selection from firing
            // onValueChanged and calling SetSelection again.
            _dropdown.SetValueWithoutNotify(index);
            LayoutRebuilder.MarkLayoutForRebuild(_rect);
        }

        protected override void Internal_AddItem(int index, XRScene scene)
        {
            _dropdown.options.Add(new TMP_Dropdown.OptionData(scene.name));
            _dropdown.RefreshShownValue();
        }
    }
}
