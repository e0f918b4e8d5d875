using NHibernate;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Search rows of certificates, written inside the caller's transaction.
    /// </summary>
    public interface ICertificateSearchManager
    {
        CertificateSearch FindModelByIdInSession(ISession session, object id);
        CertificateSearch updateModelInTransaction(ISession session, CertificateSearch model);
        CertificateSearch createModelInTransactionQuiet(ISession session, CertificateSearch model);
    }
}
