/*
 * Keeps a list of tabs and the panels they show. AddContent builds each tab from the prefab or a
 * bare object, puts the tab under the tab root and its panel under the content root, and reorders
 * all tab siblings by Order. The first primary tab added is selected; every other new tab has its
 * panel hidden. Select shows the chosen tab's panel, hides all others and records SelectedTab.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// The menu a VR player carries: tabs, each showing its content panel, ordered by their order
    /// number. The pointer treats MenuCollider as UI.
    /// </summary>
    public class UserMenu : MonoBehaviour
    {
        [SerializeField] private Collider _menuCollider;
        [SerializeField] private UserMenuTab _tabPrefab;
        [SerializeField] private Transform _tabRoot;
        [SerializeField] private Transform _contentRoot;

        private readonly List<UserMenuTab> _tabs = new List<UserMenuTab>();

        public Collider MenuCollider => _menuCollider;
        public bool IsInitialized { get; private set; }
        public IReadOnlyList<UserMenuTab> Tabs => _tabs;
        public UserMenuTab SelectedTab { get; private set; }

        private void Start() => IsInitialized = true;

        public void Show() => gameObject.SetActive(true);

        public void Hide() => gameObject.SetActive(false);

        /// <summary>Adds a tab for the panel; the first primary tab added is selected.</summary>
        public UserMenuTab AddContent(string tabId, Sprite icon, DisplayGroup panel, int order, bool isPrimary)
        {
            // Only the prefab copy is parented here; a bare tab is a new root object and is
            // parented on the next line.
            var tab = _tabPrefab != null
                ? Instantiate(_tabPrefab, _tabRoot != null ? _tabRoot : transform)
                : new GameObject(tabId, typeof(UITooltip)).AddComponent<UserMenuTab>();
            if (_tabPrefab == null) tab.transform.SetParent(_tabRoot != null ? _tabRoot : transform, false);
            if (panel != null) panel.transform.SetParent(_contentRoot != null ? _contentRoot : transform, false);
            tab.Setup(this, tabId, icon, panel, order, isPrimary);
            _tabs.Add(tab);
            var index = 0;
            // OrderBy is stable, so tabs with equal Order keep their adding order: orders 2, 1, 2
            // give siblings second, first, third.
            foreach (var t in _tabs.OrderBy(t => t.Order)) t.transform.SetSiblingIndex(index++);
            // A later primary tab is not selected, because an earlier tab is already primary.
            if (isPrimary && _tabs.All(t => t == tab || !t.IsPrimary)) tab.Select();
            else panel?.Hide(false);
            return tab;
        }

        internal void Select(UserMenuTab tab)
        {
            foreach (var other in _tabs.Where(t => t != tab)) other.Panel?.Hide(false);
            tab.Panel?.Show(false);
            SelectedTab = tab;
        }
    }
}
