/*
 * Marks a drawable that is bound to an XRProcedure, which it can read and replace.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public interface IProcedureDrawable
    {
        XRProcedure Procedure { get; set; }
    }
}
