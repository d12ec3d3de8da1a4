/*
 * Settings panel whose reset button resets the presentation and whose exit button leaves the
 * presentation scene after a 0.75 second delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class SettingsPanel : MonoBehaviour
    {
        [SerializeField] private Button _resetButton = default;
        [SerializeField] private Button _exitButton = default;
        [Inject] private PresentationScene _scene = default;

        private void Start()
        {
            _resetButton.onClick.AddListener(ResetClick);
            _exitButton.onClick.AddListener(ExitClick);
        }

        private void ResetClick()
        {
            _scene.ResetPresentation();
        }
        
        private void ExitClick()
        {
            StartCoroutine(Exit());
        }

        /// <summary>
        /// The delay runs as this component's coroutine, so disabling or destroying the panel
        /// during it stops the exit.
        /// </summary>
        private IEnumerator Exit()
        {
            yield return new WaitForSeconds(0.75f);
            yield return _scene.Exit();
        }
    }
}
