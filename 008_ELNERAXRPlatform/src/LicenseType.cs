namespace ELNERA.XRPlatform {
    public enum LicenseType {
        /// <summary>
        /// NODE_LOCKED is the enum's default value.
        /// </summary>
        NODE_LOCKED,
        FLOATING,
        TRIAL
    }
}
