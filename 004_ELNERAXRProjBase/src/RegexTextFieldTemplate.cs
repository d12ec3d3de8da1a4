/*
 * Validates text field input against a regular expression and returns the configured message on a
 * mismatch; input that matches still goes through the base template's checks.
 */
using System.Text.RegularExpressions;

using TableLayout.Runtime;

using TMPro;

namespace ELNERA.XRProjBase
{
    public class RegexTextFieldTemplate : TextFieldTemplate
    {
        public string Pattern { get; set; }
        /// <summary>
        /// Private, but marked as a JSON property so the mismatch message can be loaded from
        /// serialized data.
        /// </summary>
        [Newtonsoft.Json.JsonProperty] private string Message { get; set; }

        public override bool Validate(string input, out string message)
        {
            // IsMatch succeeds on a match anywhere in the input, so Pattern must use anchors such
            // as ^ and $ to require a full match.
            if (!Regex.IsMatch(input, Pattern))
            {
                message = Message;

                return false;
            }

            return base.Validate(input, out message);
        }

        public RegexTextFieldTemplate(ProcedureElementType type, string displayName) : base(type, displayName)
        {
        }

        public RegexTextFieldTemplate() : base()
        {
        }
    }
}
