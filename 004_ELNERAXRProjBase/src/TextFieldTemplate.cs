/*
 * Base text field template whose Validate accepts everything; subclasses override it to add input
 * checks.
 */
using TableLayout.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public class TextFieldTemplate : ProcedureFieldTemplate
    {
        /// <summary>
        /// Always succeeds, so overrides can end by calling this once their own checks pass.
        /// </summary>
        public virtual bool Validate(string input, out string message)
        {
            message = string.Empty;

            return true;
        }

        public TextFieldTemplate(ProcedureElementType type, string displayName) : base(type, displayName)
        {
        }

        public TextFieldTemplate() : base()
        {
        }
    }
}
