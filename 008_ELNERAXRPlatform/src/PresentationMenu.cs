/*
 * Builds the presentation menu at Start. The exit and reset buttons call into the injected
 * presentation scene. One button per side-panel content is instantiated into the options
 * container, and each button opens its content in the side panel. Every content starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class PresentationMenu : MonoBehaviour
    {
        [SerializeField]
        private PresentationMenuPanel _sidePanel;

        [SerializeField]
        private PresentationMenuButton _buttonPrefab;

        [SerializeField]
        private RectTransform _optionsContainer;

        [SerializeField]
        private Button _exitButton;

        [SerializeField]
        private Button _resetButton;

        [Inject]
        private PresentationScene _scene;

        void Start()
        {
            _exitButton.onClick.AddListener(() => _scene.Exit());
            _resetButton.onClick.AddListener(_scene.ResetPresentation);

            var menuOptions = _sidePanel.GetOptions();
            for (int i = 0; i < menuOptions.Length; i++)
            {
                // The local is declared inside the loop, so each click lambda captures its own
                // content rather than a shared variable.
                var menuContent = menuOptions[i];
                var menuButton = Instantiate(_buttonPrefab, _optionsContainer);
                menuButton.Setup(menuContent.Icon, menuContent.Descrption);
                menuButton.onClick.AddListener(() => _sidePanel.Open(menuContent));
                menuContent.SetActive(false);
            }
        }
    }
}
