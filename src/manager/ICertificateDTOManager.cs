/*
 * Declares the queries behind the list and statistics screens. Unlike ICertificateManager, filters
 * arrive as named Expression entries rather than typed arguments, and a single certificate is
 * looked up by reference number rather than by Arm and blank number.
 */
using System.Collections.Generic;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.util;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Certificate list, search and statistics over CertificateDTO.
    /// </summary>
    public interface ICertificateDTOManager
    {
        IList<CertificateDTO> GetRelatedCertificates(CertificateDTO certificate);
        CertificateDTO GetCertificateByRefNo(string refNo);
        Scroller<CertificateDTO> GetListForSearch(Scroller<CertificateDTO> scroller, IDictionary<string, Expression> expressions, ICollection<SortField> sorts);
        CertificateStat GetCertificateStat(IDictionary<string, Expression> expressions);
    }
}
