/*
 * A list row that shows one tool's localized name next to a toggle. Clicking the toggle passes the
 * row's id and the new state to the callback held in Data. SetSelected changes the toggle without
 * raising that callback.
 */
using ELNERA.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using ELNERA.BaseUnity;

namespace ELNERA.BaseVR
{ // Script for the Control Panel available tools toggle display.
	public class CPToolItem : ListViewItem<string, UnityAction<string, bool>>
	{
		public TextMeshProUGUI NameText;
		public Toggle ToolToggle;

		public bool Interactable
		{
			get => ToolToggle.interactable;
			set => ToolToggle.interactable = value;
		}

		private void Awake()
		{
			ToolToggle.onValueChanged.AddListener(ValueChanged);
		}

		public void SetSelected(bool selected)
		{
			if (ToolToggle.isOn == selected) return;
			ToolToggle.SetIsOnWithoutNotify(selected);
		}

		private void ValueChanged(bool enable)
		{
			Data.Invoke(Info.Id, enable);
		}

		protected override void ItemSetup(UnityAction<string, bool> data)
		{
			SetSelected(false);
			// The localization key is built from the id, so the id "laser" resolves the key
			// "{Text.Tool.laser}".
			NameText.SetLocalizedText("{Text.Tool." + Info.Id + "}");
		}
	}
}
