namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Form of the certificate.
    /// </summary>
    public enum CertificateType
    {
        GOST
    }
}
