/*
 * Shows the linked display object while the Toggle is on and hides it when the Toggle is off.
 * Awake subscribes to value changes, and Start applies the initial state because no event fires
 * for it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
	[RequireComponent(typeof(Toggle))]
	public class TabToggle : MonoBehaviour
	{
		Toggle _toggle;

		[SerializeField]
		int _order;

		[SerializeField]
		GameObject _display;

		public int Order => _order;

		public ToggleGroup Group
		{
			get => _toggle.group;
			set => _toggle.group = value;
		}

		void Awake()
		{
			_toggle = GetComponent<Toggle>();

			_toggle.onValueChanged.AddListener(OnToggle);
		}

		void Start()
		{
			OnToggle(_toggle.isOn);
		}

		public void Select()
		{
			_toggle.isOn = true;
		}

		void OnToggle(bool on)
		{
			_display.gameObject.SetActive(on);
		}
	}
}
