using System;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// A project in the join view's list: its name and the button that opens its meeting lobby.
    /// </summary>
    public class JoinProjectItem : ListViewItem<string, XRProjectLibraryItem>
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Button _joinButton;

        public Action OnClickJoin;

        private void Awake()
        {
            _joinButton.onClick.AddListener(() => OnClickJoin?.Invoke());
        }

        protected override void ItemSetup(XRProjectLibraryItem data)
        {
            _nameText.text = data.Name;
        }
    }
}
