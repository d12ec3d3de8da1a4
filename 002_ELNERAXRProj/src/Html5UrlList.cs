/*
 * A list view of clickable URL entries: each item shows its data string as text and opens its Id
 * in the browser when its Button is clicked.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class Html5UrlList : UIListView<string, string, Html5UrlItem>
    {
        
    }

    public class Html5UrlItem : ListViewItem<string, string>
    {
        private TextMeshProUGUI _text;
        private Button _button;

        /// <summary>
        /// The Button and the text component must both sit on the item's own GameObject.
        /// </summary>
        private void Awake()
        {
            _button = GetComponent<Button>();
            _text = GetComponent<TextMeshProUGUI>();

            _button.onClick.AddListener(this.OpenUrl);
        }

        private void OpenUrl()
        {
            Application.OpenURL(this.Id);
        }

        protected override void ItemSetup(string data)
        {
            _text.text = data;
        }
    }
}
