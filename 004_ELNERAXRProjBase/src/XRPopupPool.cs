using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The pool the popup tracks take their popups from.
    /// </summary>
    public class XRPopupPool : GenericPool<XRPopup>
    {
    }
}
