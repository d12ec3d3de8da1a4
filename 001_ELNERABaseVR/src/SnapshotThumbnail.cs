using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class SnapshotThumbnail : ListViewItem<string, Texture2D>
	{
		public RawImage ImageElement;
		public Button DeleteButton;
		private RadioButton _radioButton;

		public RadioButton RadioBtn
		{
			get
			{
				// Looked up once on first use, so it works even before Awake has run.
				if (_radioButton == null)
				{
					_radioButton = GetComponent<RadioButton>();
				}

				return _radioButton;
			}
		}
		
		public UnityEvent OnSelected => RadioBtn.OnSelected;
		public UnityEvent OnDeselected => RadioBtn.OnDeselected;
		public UnityEvent OnDeleted => DeleteButton.onClick;

		protected override void ItemSetup(Texture2D data)
		{
			ImageElement.texture = data;
		}

		/// <summary>
		/// Listeners are dropped when the list removes the item, so a reused item doesn't keep
		/// actions meant for an earlier snapshot, and hiding the panel keeps them.
		/// </summary>
		public override void Dispose()
		{
			OnSelected.RemoveAllListeners();
			OnDeselected.RemoveAllListeners();
			DeleteButton.onClick.RemoveAllListeners();
		}
	}
}
