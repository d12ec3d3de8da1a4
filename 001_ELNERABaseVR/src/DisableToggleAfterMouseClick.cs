/*
 * Hides its own GameObject the first time the left mouse button is released while it is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class DisableToggleAfterMouseClick : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetMouseButtonUp(0) && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
