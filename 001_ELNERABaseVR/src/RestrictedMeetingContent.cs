using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
  /// <summary>
  /// Class to manage the restricted content interaction of the meeting controller 
  /// </summary>
  [RequireComponent(typeof(CanvasGroup))]
  public class RestrictedMeetingContent : MonoBehaviour
  {
    [SerializeField] private float _disabledAlpha = 0.5f;

    [Inject] private MeetingController _controller;
    
    private CanvasGroup _canvas;
    private DisplayGroup _display;
    private bool _hasDisplayGroup;
    
    private void Awake()
    {
      _canvas = GetComponent<CanvasGroup>();
      _controller.OnAuthorityChange += OnAuthorityChanged;

      _display = GetComponent<DisplayGroup>();
      _hasDisplayGroup = _display != null;

      if (_hasDisplayGroup)
      {
        _display.OnShow += UpdateUI;

        // it needs to be there otherwise when player twisted wrist it shows up fading in
        _display.ShowTweenTime = 0;
      }

      UpdateUI();
    }

    private async void OnAuthorityChanged(bool hasAuthority)
    {
      if (_hasDisplayGroup && _display.FadeIn)
      {
        await UniTask.WaitUntil(() => _display.IsFullyVisible);
      }

      UpdateUI();
    }
    
    private void UpdateUI()
    {
      bool hasAuthority = _controller.HasAuthority();

      _canvas.alpha = hasAuthority ? 1f : _disabledAlpha;
      _canvas.interactable = _canvas.blocksRaycasts = hasAuthority;
    }
  }
}
