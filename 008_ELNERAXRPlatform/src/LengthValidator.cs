/*
 * Always rejects null or empty input, then applies optional inclusive bounds. With the defaults,
 * length 8 passes, length 7 fails and no maximum applies.
 */
using System;

namespace ELNERA.XRPlatform {
    public class LengthValidator : InputValidator {
        public bool ValidateMin = true;
        public int MinLength = 8;

        public bool ValidateMax = false;
        public int MaxLength = 15;
      
        public override bool IsValid(string input) {
            // Empty input fails even when both bounds are switched off.
            if (String.IsNullOrEmpty(input)) {
                return false;
            }
            
            if (ValidateMin && input.Length < MinLength) {
                return false;
            }
            
            if (ValidateMax && input.Length > MaxLength) {
                return false;
            }

            return true;
        }
    }
}
