/*
 * Receives callbacks when an object enters or leaves the current selection.
 */
namespace ELNERA.XRProj
{


    public interface ISelectable
    {
        void OnSelected();
        void OnDeselected();
    }
}
