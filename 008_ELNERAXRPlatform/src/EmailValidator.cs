namespace ELNERA.XRPlatform {
    /// <summary>
    /// Reset gives this validator a default code ending in ".Email".
    /// </summary>
    public class EmailValidator : InputValidator {
        public const string EMAIL_REGEX = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";

        public override bool IsValid(string input) {
            return true;
        }
    }
}
