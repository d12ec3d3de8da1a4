/*
 * Lists ContextMenuItem values keyed by string, each shown by a ContextMenuButtton.
 */
using ELNERA.BaseUnity;

namespace ELNERA.XRPlatform
{
    public class ContextMenuList : UIListView<string, ContextMenuItem, ContextMenuButtton>
    {
    }
}
