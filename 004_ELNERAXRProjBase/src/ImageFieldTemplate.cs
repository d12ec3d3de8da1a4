/*
 * Image field template that adds no members and only forwards its two constructors to
 * ProcedureFieldTemplate.
 */
using UnityEngine;
using UnityEngine.UI;
using TableLayout.Runtime;

namespace ELNERA.XRProjBase
{
    public class ImageFieldTemplate : ProcedureFieldTemplate
    {
        public ImageFieldTemplate(ProcedureElementType type, string displayName) : base(type, displayName)
        {
        }

        public ImageFieldTemplate() : base()
        {
        }
    }
}
