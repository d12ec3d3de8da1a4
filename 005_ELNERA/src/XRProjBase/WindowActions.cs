using System;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
	public class WindowActions : MonoBehaviour
	{
#if UNITY_STANDALONE_WIN
		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

		[DllImport("user32.dll")]
		static extern IntPtr GetActiveWindow();
#endif

		[FormerlySerializedAs("CloseButton")]
		[SerializeField]
		Button _closeButton;

		[FormerlySerializedAs("MinimizeButton")]
		[SerializeField]
		Button _minimizeButton;

		[SerializeField]
		Toggle _fullScreenToggle;

		protected virtual void Awake()
		{
			if (_fullScreenToggle != null)
			{
				_fullScreenToggle.onValueChanged.AddListener(SetFullScreen);
				_fullScreenToggle.SetIsOnWithoutNotify(Screen.fullScreen);
			}
			
			_closeButton.onClick.AddListener(Quit);
			_minimizeButton.onClick.AddListener(Minimize);
				
			UpdateButtons(Screen.fullScreen);
		}

		void SetFullScreen(bool fullScreen)
		{
			if (fullScreen)
			{
				Resolution previous = Screen.currentResolution;
				Screen.SetResolution(previous.width, previous.height, true);
			}
			else
			{
				Screen.SetResolution(1280, 720, false);
			}

			UpdateButtons(fullScreen);
		}

		void UpdateButtons(bool fullScreen)
		{
			_closeButton.gameObject.SetActive(fullScreen);
			_minimizeButton.gameObject.SetActive(fullScreen);
		}

		protected virtual void Minimize()
		{
#if UNITY_STANDALONE_WIN
			ShowWindow(GetActiveWindow(), 2);
#endif
		}

		protected virtual void Quit()
		{
			Application.Quit();
		}
	}
}
