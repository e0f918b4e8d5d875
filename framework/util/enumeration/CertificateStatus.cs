namespace JalvaTor.Framework.util.enumeration {
    /// <summary>
    /// Status of a certificate, stored as an integer in the STATUS column. Every member is shown
    /// in the search filter, so the values are distinct; 0 stands for no status filter.
    /// </summary>
    public enum CertificateStatus {
        all = 0,
        PROJECT = 1,
        finished = 2,
        corrupt = 3,
        issued = 7,
        /// <summary>Cancelled.</summary>
        duplicatedForReject = 10,
        /// <summary>Withdrawn.</summary>
        returned = 11,
        duplicated = 12
    }
}
