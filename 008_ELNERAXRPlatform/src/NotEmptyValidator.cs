/*
 * Rejects null or empty input; whitespace-only input passes.
 */
using System;

namespace ELNERA.XRPlatform {
    public class NotEmptyValidator : InputValidator {
        public override bool IsValid(string input) {
            return !String.IsNullOrEmpty(input);
        }
    }
}
