/*
 * Passes when the input holds at least one character from the Characters class. With "0-9", "abc1"
 * passes, while "abc" and "" fail.
 */
using System.Text.RegularExpressions;

namespace ELNERA.XRPlatform {
    public class MustContainValidator : InputValidator {
        public const string PATTERN = @"^(?=.*?[{0}]).+$";
        public string Characters = "0-9";
        
        public override bool IsValid(string input) {
            string regex = string.Format(PATTERN, Characters);
            return Regex.IsMatch(input, regex);
        }
    }
}
