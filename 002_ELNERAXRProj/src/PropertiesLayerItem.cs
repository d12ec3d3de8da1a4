/*
 * List row for an XRLayer that shows the layer name and a remove button, hidden for the default
 * layer. Pressing the button only invokes OnDelete and leaves the actual removal to whoever set
 * that callback.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
	public class PropertiesLayerItem : ListViewItem<string, XRLayer>
	{
		[SerializeField] private TextMeshProUGUI _nameText = null;
		[SerializeField] private Button _removeButton = null;

		public Action OnDelete { get; set; }

		private void Awake()
		{
			_removeButton.onClick.AddListener(RemoveLayer);
		}

		protected override void ItemSetup(XRLayer data)
		{
			_nameText.text = data.Name;

			_removeButton.gameObject.SetActive(!data.IsDefaultLayer());
		}

		private void RemoveLayer()
		{
			OnDelete?.Invoke();
		}
	}
}
