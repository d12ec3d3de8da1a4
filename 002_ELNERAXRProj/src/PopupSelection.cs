/*
 * Lets popups be selected; both selection callbacks do nothing.
 */
namespace ELNERA.XRProj
{
    public class PopupSelection : UnityEngine.MonoBehaviour, ISelectable
    {
        public void OnSelected()
        {
        }

        public void OnDeselected()
        {
        }
    }
}
