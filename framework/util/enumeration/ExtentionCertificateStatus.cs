namespace JalvaTor.Framework.util.enumeration {
    /// <summary>
    /// Maps stored status integers to CertificateStatus and each status to the resource key of
    /// its text.
    /// </summary>
    public static class ExtentionCertificateStatus {

        /// <summary>
        /// The resource key of the status text, "certificateStatus_" followed by the member name
        /// (or the number when the value has no member).
        /// </summary>
        public static string GetDescription(CertificateStatus status) {
            return "certificateStatus_" + status;
        }

        public static string GetDescription(int status) {
            return GetDescription(GetStatusByValue(status));
        }

        public static CertificateStatus GetStatusByValue(int value) {
            return (CertificateStatus)value;
        }
    }
}
