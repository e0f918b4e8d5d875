/*
 * Declares the certificate operations beyond plain persistence: duplication, blank numbering,
 * counts by status, statistics and sync bookkeeping. All but three members are scoped to one Arm;
 * GetRelatedCertificates, FillSearchCertificate and ResetCertSyncStatus take none.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Certificate operations beyond the plain model manager.
    /// </summary>
    public interface ICertificateManager
    {
        Certificate CreateDuplicateCertificate(Certificate certificate, Arm arm);
        int GenerateBlankNr(Arm arm);
        IList<Certificate> GetRelatedCertificates(Certificate certificate);
        int GetCountCertificatesByStatus(Arm arm, CertificateStatus status);
        void FillSearchCertificate(IList<Certificate> certificates);
        Certificate GetCertificateByBlankNr(Arm arm, int blankNr);
        /// <summary>
        /// Here the filters come as typed arguments, whereas
        /// ICertificateDTOManager.GetCertificateStat takes an expression dictionary.
        /// </summary>
        CertificateStat GetCertificateStat(Arm arm, bool goodsCriteriaAnd, IList<String> goodsList, IList<String> exporterList, DateTime dateFrom, DateTime dateTo);
        IList<Object[]> GetCertificatesStatusCount(Arm arm);
        /// <summary>
        /// The status is a plain int here, not the CertificateStatus that
        /// GetCountCertificatesByStatus takes.
        /// </summary>
        Certificate GetCertificateForChanges(Arm arm, int blankNr, string refNr, int status);
        void ResetCertSyncStatus();
        Boolean IsExistsUnsync(Arm arm);
        int? GetUnsyncCount(Arm arm);
        StringBuilder GetUnsyncCertificatesToString(Arm arm);
        IList<Certificate> GetUnsyncCertificates(Arm arm);
    }
}
