/*
 * Text field template that adds a settable array of string values and inherits its input
 * validation unchanged from TextFieldTemplate.
 */
using TableLayout.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public class ComboTextFieldTemplate : TextFieldTemplate
    {
        public string[] Values { get; set; }

        public ComboTextFieldTemplate(ProcedureElementType type, string displayName) : base(type, displayName)
        {
        }

        public ComboTextFieldTemplate() : base()
        {
        }
    }
}
