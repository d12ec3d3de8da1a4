/*
 * An expandable side panel that shows one menu content at a time under a header button. GetOptions
 * finds all child contents, inactive ones included, and caches them on the first call. Open hides
 * the previous content, copies the new one's icon and description into the header, activates it
 * and shows the panel. Clicking the header hides the panel, and the panel's OnHide deactivates the
 * current content.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    [RequireComponent(typeof(ExpandablePanel))]
    public class PresentationMenuPanel : MonoBehaviour
    {
        [SerializeField]
        private PresentationMenuButton _header;

        private PresentationMenuContent _menuContent;
        private ExpandablePanel _panel;
        private PresentationMenuContent[] _menuContents;

        private void Awake()
        {
            _panel = GetComponent<ExpandablePanel>();
            _panel.OnHide += OnPanelHidden;
            
            _header.onClick.AddListener(_panel.Hide);
        }

        public PresentationMenuContent[] GetOptions()
        {
            if (_menuContents == null)
            {
                _menuContents = GetComponentsInChildren<PresentationMenuContent>(true);
            }
            return _menuContents;
        }

        public void Open(PresentationMenuContent menuContent)
        {
            OnPanelHidden();
            _header.Setup(menuContent.Icon, menuContent.Descrption);
            _menuContent = menuContent;
            _menuContent.SetActive(true);
            _panel.Show();
        }

        private void OnPanelHidden()
        {
            if (_menuContent != null)
            {
                _menuContent.SetActive(false);
            }
        }
    }
}
