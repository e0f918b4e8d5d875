namespace JalvaTor.Framework.enumeration {
    /// <summary>
    /// The status codes counted in the workstation report sent for synchronization; each one
    /// fills the stat field of the same number.
    /// </summary>
    public enum CertificateStatus {
        SisestatudVigadega = 7,
        SisestatudTTSsVeata = 8,
        SisestatudTTS = 9,
        SaadetudTRISVea = 10,
        OnBelmevelSalvestatud = 11
    }
}
