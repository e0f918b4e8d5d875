/*
 * Manages certificate records through NHibernate. It builds lookups from Expression lists passed
 * to the inherited getList, and uses native SQL and HQL queries for numbering, statistics and sync
 * state. Registration numbers come from GenerateReferenceNr, which takes the first free sequence
 * number in a configured range, and blank numbers come from GenerateBlankNr, which counts up from
 * the arm's LastBlankNr. The workflow methods (issue, cancel, corrupt, return, duplicate, replace)
 * set fields, pass the affected certificates to a SynchronizationManager and only then save them
 * with Sync 1. Ordinary creates and updates store Sync 0, which the unsync queries look for.
 * Certificates refer to each other by reference number through HasDuplicate, DuplicateFor,
 * ReplacedBy and ReplacementFor, and the corrupt, return, duplicate, replace and delete paths set
 * or clear these links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.util;
using NHibernate;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.util.enumeration;
using NHibernate.Type;
using JalvaTor.Framework.model;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Framework.service;
using NHibernate.Dialect;

namespace JalvaTor.Brivaria_certificate.manager {

    /// <summary>
    /// Singleton manager reached through Instance. The lookups below pass null for the scroller and
    /// the sort fields to getList and read its RetList.
    /// </summary>
    public class CertificateManager : OrmModelManager<Certificate>, ICertificateManager {

        /// <summary>
        /// Holder class whose static field is built once by the runtime's type initializer, so
        /// every caller of Instance shares one CertificateManager.
        /// </summary>
        private class Nested {
            static internal readonly CertificateManager CertificateManager = new CertificateManager();
        }

        public static CertificateManager Instance {
            get { return Nested.CertificateManager; }
        }

        /// <summary>
        /// Reports the entity type the base OrmModelManager works with.
        /// </summary>
        public override Type getModelClass() {
            return typeof(Certificate);
        }

        /// <summary>
        /// Returns the arm's certificates whose Status is not duplicated and whose Sync is 0, so
        /// rows already sent are left out. The Sync value is passed as an unsigned zero.
        /// </summary>
        public IList<Certificate> GetListForPost(Arm arm) {
            try {
                ICollection<Expression> expressions = new List<Expression>();
                expressions.Add(
                        new Expression(Condition.NOT_EQUAL_TO, "Status", false, false, null, (int)CertificateStatus.duplicated));
                expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
                expressions.Add(new Expression(Condition.EQUAL_TO, "Sync", false, false, null, 0u));
                // AppExceptions from getList are rethrown unchanged; other exceptions are not
                // caught here.
                IList<Certificate> result = base.getList(null, expressions, null).RetList;
                return result;
            } catch (AppException e) {
                throw e;
            }
        }

        /// <summary>
        /// Returns every certificate of the arm created at or after certLastDate, with no status or
        /// sync filter.
        /// </summary>
        public IList<Certificate> GetListByCreationDate(Arm arm, DateTime certLastDate) {
                        ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.GREATER_THAN_OR_EQUAL_TO, "Created", false, false, null, certLastDate));
                        expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
                        IList<Certificate> result = base.getList(null, expressions, null).RetList;
                        return result;
        }

        /// <summary>
        /// Same filter as GetListForPost without the Sync condition, so already synced certificates
        /// are included.
        /// </summary>
        public IList<Certificate> GetListForUploadInFile(Arm arm) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(
                    new Expression(Condition.NOT_EQUAL_TO, "Status", false, false, null, (int)CertificateStatus.duplicated));
            expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            return result;
        }

        /// <summary>
        /// Returns the first certificate of the arm with that blank number, or null when none
        /// matches; with several matches, the first in getList's order wins.
        /// </summary>
        public Certificate GetByBlankNr(Arm arm, int blankNr) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
            expressions.Add(new Expression(Condition.EQUAL_TO, "BlankNo", false, false, null, blankNr));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                return result[0];
            }
            return null;
        }

        /// <summary>
        /// Fetches the certificates whose Id is in the list, through the CONTAIN_IN_INTEGER_LIST
        /// condition.
        /// </summary>
        public IList<Certificate> GetListByIdList(IList<int> list) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(
                    new Expression(Condition.CONTAIN_IN_INTEGER_LIST, "Id", false, false, null, list));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            return result;
        }

        /// <summary>
        /// Bulk-deletes the arm's certificates created on or before cleanDate with one HQL
        /// statement bound to two positional parameters, inside its own transaction.
        /// </summary>
        public void DeleteCertificates(Arm arm, DateTime cleanDate) {
            try {
                SessionManager.GetSession();
                SessionManager.BeginTransaction();
                SessionManager.GetSession().Delete("FROM Certificate cert WHERE cert.Arm = ? AND cert.Created <= ?",
                        new object[] { arm, cleanDate }, new IType[] { NHibernateUtil.Entity(typeof(Arm)), NHibernateUtil.DateTime });
                // Flush comes before commit so the delete reaches the database inside the
                // transaction. The session is closed on success and on each failure path.
                SessionManager.GetSession().Flush();
                SessionManager.CommitTransaction();
                SessionManager.CloseSession();
            }
            catch (AppException ex) {
                SessionManager.RollbackTransaction();
                SessionManager.CloseSession();
                throw ex;
            }
            catch (Exception ex) {
                // Other errors are rolled back and rethrown as an AppException with the key
                // system_error, so callers only receive AppException.
                SessionManager.RollbackTransaction();
                SessionManager.CloseSession();
                throw new AppException("system_error", ex);
            }
        }

        #region IModelManager implementation

        /// <summary>
        /// Builds an HQL ORDER BY clause for the given alias, or returns null when there are no
        /// sort fields. For alias c and one field Created, the result is " ORDER BY  c.Created "
        /// followed by that field's Orders value.
        /// </summary>
        private string GetSortQuery(String alias, ICollection<SortField> sorts) {
            if (sorts == null || sorts.Count == 0) {
                return null;
            }
            var sortString = " ORDER BY ";

            foreach (SortField sort in sorts) {
                sortString = sortString + " " + alias + "." + sort.FieldName + " " + sort.Orders;
            }
            return sortString;
        }

        /// <summary>
        /// Binds parameters for a query whose text was built with matching names.
        /// GREATER_THAN_OR_EQUAL_TO binds FieldName plus From, LOWER_THAN_OR_EQUAL_TO binds
        /// FieldName plus To, and other conditions bind FieldName itself. Null values and
        /// CONTAIN_IN_STRING_LIST expressions bind nothing.
        /// </summary>
        private void AddQueryParams(IQuery queryCount, ICollection<Expression> expressions, IList<String> goodsList, IList<String> senderList) {
            foreach (Expression expression in expressions) {
                if (expression.ExpValue != null && expression.FieldCondition != Condition.CONTAIN_IN_STRING_LIST) {
                    if (expression.FieldCondition == Condition.GREATER_THAN_OR_EQUAL_TO) {
                        queryCount.SetParameter(expression.FieldName + "From", expression.ExpValue);
                    } else if (expression.FieldCondition == Condition.LOWER_THAN_OR_EQUAL_TO) {
                        queryCount.SetParameter(expression.FieldName + "To", expression.ExpValue);
                    } else {
                        queryCount.SetParameter(expression.FieldName, expression.ExpValue);
                    }
                }
            }
            // Goods and sender terms are bound as good0, good1 and sender0, sender1 in list order,
            // the names GetCertificateStat writes into its SQL. Each term is trimmed, lowercased
            // and wrapped in %, so " Milk " becomes "%milk%" and matches anywhere in the lowered
            // column.
            if (goodsList != null) {
            for (int i = 0; i < goodsList.Count; i++) {
                queryCount.SetParameter<String>("good" + i, "%" + goodsList[i].Trim().ToLower() + "%");
            }
            }
            if (senderList != null) {
            for (int i = 0; i < senderList.Count; i++) {
                queryCount.SetParameter<String>("sender" + i, "%" + senderList[i].Trim().ToLower() + "%");
            }
            }
        }

        /// <summary>
        /// Метод генерирует уникальный регистрационный номер.
        /// </summary>
        /// <param name="arm">Текущее АРМ автора.</param>
        /// <returns>Сгенерированный регистрационный номер.</returns>
        public string GenerateReferenceNr(Arm arm, string CountryIssued, int refNrStart, int refNrEnd) {
            // Result = year digits from DateUtil + BELMEVEL index padded to 3 digits + sequence padded
            // to 6 digits. For example, BELMEVEL 7 and sequence 42 give "...007000042". CountryIssued
            // is not used in building the number.
            StringBuilder output = new StringBuilder();
            output.Append(DateUtil.GetLastNumOfYear());
            output.Append(arm.Belmevel.Idx.ToString("000"));
            // GenerateNextReferenceNr throws when the range has no free number, so no number is
            // built in that case.
            int referenceNr = this.GenerateNextReferenceNr(arm, refNrStart, refNrEnd);
            output.Append(referenceNr.ToString("000000"));

            return output.ToString();
        }

        /// <summary>
        /// Метод возвращает сгенерированный порядковый регистрационный номер без 2 цифр года и 3-ёх ТПП.
        /// </summary>
        /// <param name="arm">Текущее АРМ.</param>
        /// <returns>Сгенерированный регистрационный номер. - Метод возвращает не только самый последний порядковый номер это бессмысленно
        /// а метод ищет в диапазоне от refNrStart до refNrEnd свободный номер это нужно для того чтобы внести в код возможность различать адресатов.
        /// </returns>
        public int GenerateNextReferenceNr(Arm arm, int refNrStart, int refNrEnd) {
            IList<int> list = new List<int>();
            try {
                ISession session = SessionManager.GetSession();
                if (session == null) {
                    throw new AppException("error_database_connection");
                }

                // Reads the sequence numbers this arm already uses inside the range. Each is the
                // part of referenceno from its fifth character on, cast to integer, taken from
                // certificates in the listed statuses whose createdmodified falls in the current
                // year, sorted ascending. Certificates in other statuses or from earlier years do
                // not block a number.
                IQuery query = session
                        .CreateSQLQuery("select cast(substring(referenceno from 5 ) as integer) from certificate where arm = :armId "
                                + "and cast(substring(referenceno from 5 )as integer) >= :refNrStart and cast(substring(referenceno from 5 )as integer) <= :refNrEnd and "
                                + "status IN (" + (int)CertificateStatus.duplicatedForReject + ", " + (int)CertificateStatus.finished + ", "
                                + (int)CertificateStatus.issued + ", " + (int)CertificateStatus.returned + ", " + (int)CertificateStatus.duplicated + ") and createdmodified >= :yearStart and createdmodified <= :yearEnd "
                                + "order by cast(substring(referenceno from 5 )as integer) asc")
                        .SetParameter<int>("armId", arm.Id)
                        .SetParameter<int>("refNrStart", refNrStart)
                        .SetParameter<int>("refNrEnd", refNrEnd)
                        .SetParameter<DateTime>("yearStart", DateUtil.BeginOfYear(DateTime.Now))
                        .SetParameter<DateTime>("yearEnd", DateUtil.EndOfYear(DateTime.Now));
                list = query.List<int>();

            } catch (AppException e) {
                throw e;
            } catch (Exception e) {
                // AppExceptions pass through unchanged; any other failure of the query is wrapped
                // as error_system.
                throw new AppException("error_system", e);
            }
            // An empty result means the whole range is free, so the start is used.
            if (list == null || list.Count == 0) {
                return refNrStart;
            } else if (list[0] > refNrStart) {
                // Numbers before the lowest used one are free too.
                return refNrStart;
            } else if (list.Count == 1) {
                // With one used number, the next one is returned unless it is already the range
                // end. For example, [5] in 5 to 10 gives 6, and [5] in 5 to 5 throws.
                if (list[0] == refNrEnd) {
                    throw new ReferenceNrGenerateException("error_thereIsNoFreeRefNr");
                } else {
                    return list[0] + 1;
                }
            } else {
                // Returns the first number inside a hole. For example, 5, 6, 8 in 5 to 10 gives 7.
                // With no hole, the number after the highest is used, if it still fits in the range.
                for (int i = 0; i < list.Count - 1; i++) {
                    // At this point the first used number equals refNrStart, because the query
                    // drops smaller numbers and a larger one returned earlier. Repeated numbers
                    // differ by 0 and are not holes, so [5, 5] in 5 to 10 gives 6.
                    if (list[i + 1] - list[i] > 1) {
                        return list[i] + 1;
                    }
                }
                if (list[list.Count - 1] + 1 > refNrEnd) {
                    throw new ReferenceNrGenerateException("error_thereIsNoFreeRefNr");
                }
                return list[list.Count - 1] + 1;
            }

        }

        /// <summary>
        /// Inserts a new certificate with Sync 0 and Created set to now. Items without an owner are
        /// given this certificate first, so they are linked when the base createModel persists
        /// them; items that already have an owner keep it.
        /// </summary>
        public override Certificate createModel(Certificate model) {
            ISession session = SessionManager.GetSession();
            if (session == null) {
                throw new AppException("error_database_connection");
            }

            foreach (CertificateItem item in model.Items) {
                if (item.Certificate == null) {
                    item.Certificate = model;
                }
            }
            model.Created = DateTime.Now;
            model.Sync = 0;
            return base.createModel(model);
        }

        /// <summary>
        /// Final step of the workflow methods: it stores Sync 1 without running validateModel.
        /// </summary>
        public Certificate UpdateSyncCertificate(Certificate model) {
            model.Sync = 1;
            return base.updateModelWithoutValidate(model);
        }

        /// <summary>
        /// Validated update that links items without an owner to this certificate and stores the
        /// row as unsynced with Sync 0.
        /// </summary>
        public override Certificate updateModel(Certificate model) {
            ISession session = SessionManager.GetSession();
            if (session == null) {
                throw new AppException("error_database_connection");
            }
            // Обновление коллекции атрибутов
            foreach (CertificateItem item in model.Items) {
                if (item.Certificate == null) {
                    item.Certificate = model;
                }
            }
            model.Sync = 0;
            return base.updateModel(model);
        }

        /// <summary>
        /// Marks the certificate issued, resets Created to now and records the issuing expert. The
        /// save comes only after DoSyncCertificate returns, so a stored Sync 1 always follows the
        /// send.
        /// </summary>
        public Certificate DoIssue(Certificate certificate, String expert, Arm arm) {
            certificate.Status = (int)CertificateStatus.issued;
            certificate.Created = DateTime.Now;
            certificate.IssueExpert = expert;
            SynchronizationManager sman = new SynchronizationManager(arm);
            sman.DoSyncCertificate(new List<Certificate>() { certificate });
            certificate.Sync = 1;
            return this.UpdateSyncCertificate(certificate);
        }

        /// <summary>
        /// Works like DoIssue but sets status duplicatedForReject and ModifierExpert, and leaves
        /// Created unchanged.
        /// </summary>
        public Certificate DoCancel(Certificate certificate, String expert, Arm arm) {
            certificate.Status = (int)CertificateStatus.duplicatedForReject;
            certificate.ModifierExpert = expert;
            SynchronizationManager sman = new SynchronizationManager(arm);
            sman.DoSyncCertificate(new List<Certificate>() { certificate });

            certificate.Sync = 1;
            return this.UpdateSyncCertificate(certificate);
        }

        /// <summary>
        /// Before the certificate is marked corrupt, a duplicate releases its original. The
        /// original's HasDuplicate is cleared and saved through the overriding
        /// updateModelWithoutValidate, which stores it with Sync 0. The certificate's own
        /// DuplicateFor is cleared even when the original is not found.
        /// </summary>
        public Certificate DoCorrupt(Certificate certificate, String expert, Arm arm) {
            if (!String.IsNullOrEmpty(certificate.DuplicateFor)) {
                Certificate origCertificate = this.GetCertificateByRefNo(certificate.DuplicateFor);
                if (origCertificate != null) {
                    origCertificate.HasDuplicate = null;
                    origCertificate = updateModelWithoutValidate(origCertificate);
                }
                certificate.DuplicateFor = null;
            }
            certificate.Status = (int)CertificateStatus.corrupt;
            certificate.ModifierExpert = expert;
            SynchronizationManager syncManager = new SynchronizationManager(arm);
            syncManager.DoSyncCertificate(new List<Certificate>() { certificate });
            certificate.Sync = 1;
            return this.UpdateSyncCertificate(certificate);

        }

        /// <summary>
        /// Builds an unsaved duplicate of certificate id, or returns null when the id does not
        /// exist. It throws when the original already names a duplicate in HasDuplicate.
        /// CreateDuplicateCertificate stores the result.
        /// </summary>
        public Certificate GetDuplicateCertificate(int id) {
            Certificate original = findModelById(id);
            if (original == null) {
                return null;
            }
            if (!String.IsNullOrEmpty(original.HasDuplicate)) {
                throw new AppException(
                        String.Format("error_certificate_already_have_duplicate", original.HasDuplicate));
            }
            Certificate certificate = (Certificate)original.Clone();
            // The resource label is formatted with the trimmed original reference number and
            // IssuedCert, and placed before the copied SupportInfo.
            certificate.SupportInfo = String
                    .Format(GlobalContextService.GetGlobalResourseManager().GetString("label_certificate_supportinfo_duplicate"),
                            original.ReferenceNo.Trim(), original.IssuedCert)
                    + " " + original.SupportInfo;
            certificate.Created = DateUtil.BeginOfDay(DateTime.Now);
            certificate.DuplicateFor = original.ReferenceNo;
            certificate.Status = (int)CertificateStatus.finished;
            certificate.Issued = DateTime.Now;
            // Declaration equals Issued, so validateModel's check that Issued is not before
            // Declaration passes. Unlike GetReplaceByCertificate, this method does not assign
            // BlankNo or ReferenceNo.
            certificate.Declaration = certificate.Issued;
            return certificate;
        }

        /// <summary>
        /// Builds an unsaved replacement for certificate id from the current arm's settings. The
        /// current arm and user must be set, and a missing original gives null. CreateReplaceBy
        /// stores the result.
        /// </summary>
        public Certificate GetReplaceByCertificate(int id, string countryIssued, string supportinfoLabel) {
            Arm arm = GlobalContextService.GetCurrentArm();
            if (arm == null) {
                throw new AppException("error_current_armundefined");
            }
            UserProfile user = GlobalContextService.GetCurrentUser();
            if (user == null) {
                throw new AppException("error_current_userundefined");
            }
            try {
                Certificate original = findModelById(id);
                if (original == null) {
                    return null;
                }
                Certificate certificate = (Certificate)original.Clone();
                // BlankNo is 0 when the ReferBlankNr setting is off; validateModel rejects a
                // BlankNo of 0.
                certificate.BlankNo = arm.ArmSettings.GetBool("ReferBlankNr") ? GenerateBlankNr(arm) : 0;
                // Takes a fresh reference number from the arm's ReferenceNrStart to ReferenceNrEnd
                // range. A full range throws, and the catch below wraps that exception again.
                certificate.ReferenceNo = GenerateReferenceNr(arm, countryIssued, arm.ArmSettings.GetInt("ReferenceNrStart"), arm.ArmSettings.GetInt("ReferenceNrEnd"));
                certificate.SupportInfo = supportinfoLabel + "\n" + original.SupportInfo;
                certificate.Created = DateUtil.BeginOfDay(DateTime.Now);
                // The replacement records the original's trimmed reference number. CreateReplaceBy
                // and DoIssueReturn use this value to find the original.
                certificate.ReplacementFor = original.ReferenceNo.Trim();
                certificate.Status = (int)CertificateStatus.duplicated;
                certificate.Issued = DateUtil.BeginOfDay(DateTime.Now);
                certificate.Declaration = DateUtil.BeginOfDay(DateTime.Now);
                return certificate;
            }
            catch (AppException appEx) {
                // An AppException is wrapped in a new AppException; other errors become
                // system_error.
                throw new AppException(appEx);
            }
            catch (Exception ex) {
                throw new AppException("system_error", ex);
            }
        }

        /// <summary>
        /// Stores a replacement built by GetReplaceByCertificate; the original named by
        /// ReplacementFor must exist. Both are sent together and both get Sync 1. The original's
        /// ReplacedBy is then set to the new reference number, the replacement is inserted, and the
        /// original is updated through UpdateSyncCertificate.
        /// </summary>
        public Certificate CreateReplaceBy(Certificate certificate, Arm arm) {
            if (String.IsNullOrEmpty(certificate.ReplacementFor)) {
                throw new AppException("error_certificate_replacementfor_empty");
            }
            Certificate origCertificate = this.GetCertificateByRefNo(certificate.ReplacementFor);
            if (origCertificate == null) {
                throw new AppException("error_certificate_replaceby_origincertificate_isnull");
            }
            SynchronizationManager sman = new SynchronizationManager(arm);
            sman.DoSyncCertificate(new List<Certificate>() { certificate, origCertificate });
            certificate.Sync = 1;
            origCertificate.Sync = 1;
            origCertificate.ReplacedBy = certificate.ReferenceNo;
            certificate = this.CreateSyncCertificate(certificate);
            this.UpdateSyncCertificate(origCertificate);
            return certificate;
        }

        /// <summary>
        /// Returns the first certificate with exactly that reference number across all arms, or
        /// null. The methods that follow links use it to resolve HasDuplicate, DuplicateFor,
        /// ReplacedBy and ReplacementFor.
        /// </summary>
        public Certificate GetCertificateByRefNo(string refNo) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.EQUAL_TO, "ReferenceNo", false, false, null, refNo));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                return result[0];
            }
            return null;
        }

        /// <summary>
        /// Marks the certificate returned and points the original's ReplacedBy at the certificate's
        /// trimmed reference number. The original is saved through the overriding
        /// updateModelWithoutValidate, which stores it with Sync 0, before both are sent. Only the
        /// returned certificate is saved afterwards with Sync 1.
        /// </summary>
        public Certificate DoIssueReturn(Certificate certificate, String expert, Arm arm) {
            if (String.IsNullOrEmpty(certificate.ReplacementFor)) {
                throw new AppException("error_certificate_replacementfor_empty");
            }
            Certificate origCertificate = this.GetCertificateByRefNo(certificate.ReplacementFor);
            if (origCertificate == null) {
                throw new AppException("error_certificate_replaceby_origincertificate_isnull");
            }
            origCertificate.ReplacedBy = certificate.ReferenceNo.Trim();
            certificate.Status = (int)CertificateStatus.returned;
            certificate.ModifierExpert = expert;

            updateModelWithoutValidate(origCertificate);
            SynchronizationManager sman = new SynchronizationManager(arm);
            sman.DoSyncCertificate(new List<Certificate>() { certificate, origCertificate });
            certificate.Sync = 1;

            return this.UpdateSyncCertificate(certificate);
        }

        /// <summary>
        /// Stores a duplicate built by GetDuplicateCertificate. The original named by DuplicateFor
        /// must exist and gets HasDuplicate set to the new reference number. Both are sent, then
        /// the duplicate is inserted and the original updated, each with Sync 1.
        /// </summary>
        public Certificate CreateDuplicateCertificate(Certificate certificate, Arm arm) {
            if (String.IsNullOrEmpty(certificate.DuplicateFor)) {
                throw new AppException("error_certificate_duplicatefor_isempty");
            }
            certificate.Created = DateTime.Now;
            Certificate origCertificate = this.GetCertificateByRefNo(certificate.DuplicateFor);
            if (origCertificate == null) {
                throw new AppException("error_certificate_duplicatefor_notfound");
            }
            origCertificate.HasDuplicate = certificate.ReferenceNo;
            SynchronizationManager sman = new SynchronizationManager(arm);
            sman.DoSyncCertificate(new List<Certificate>() { certificate, origCertificate });
            certificate.Sync = 1;
            origCertificate.Sync = 1;
            certificate = this.CreateSyncCertificate(certificate);
            this.UpdateSyncCertificate(origCertificate);
            return certificate;
        }

        /// <summary>
        /// Insert variant used after a send. It links items and stamps Created as createModel does,
        /// but stores Sync 1.
        /// </summary>
        private Certificate CreateSyncCertificate(Certificate model) {
            ISession session = SessionManager.GetSession();
            if (session == null) {
                throw new AppException("error_database_connection");
            }

            // Set the certificate for items
            foreach (CertificateItem item in model.Items) {
                if (item.Certificate == null) {
                    item.Certificate = model;
                }
            }
            model.Created = DateTime.Now;
            model.Sync = 1;
            return base.createModel(model);
        }

        /// <summary>
        /// Checks a certificate whose ReplacedBy is set. If a certificate with that reference
        /// number exists, it throws error_certificate_replacedby_exist. If none exists, it clears
        /// the value on the object only, without saving.
        /// </summary>
        public void CheckForReplace(Certificate certificate) {
            ISession session = SessionManager.GetSession();
            if (session == null) {
                throw new AppException("error_database_connection");
            }
            if (String.IsNullOrEmpty(certificate.ReplacedBy)) {
                return;
            }
            Certificate replaceByCert = this.GetCertificateByRefNo(certificate.ReplacedBy);
            if (replaceByCert == null) {
                certificate.ReplacedBy = null;
            } else {
                throw new AppException("error_certificate_replacedby_exist");
            }
        }

        /// <summary>
        /// Removes a certificate after unlinking its neighbours. The certificate it replaced loses
        /// ReplacedBy, and the original it duplicates loses HasDuplicate. Each neighbour is saved
        /// through the overriding update with Sync 0, and neighbours that are not found are
        /// skipped.
        /// </summary>
        public void DeleteCertificate(Certificate certificate) {
            Certificate origCertificate = null;
            Certificate duplicateCertificate = null;
            if (!String.IsNullOrEmpty(certificate.ReplacementFor)) {
                origCertificate = this.GetCertificateByRefNo(certificate.ReplacementFor);
                if (origCertificate != null) {
                    origCertificate.ReplacedBy = null;
                    origCertificate = updateModelWithoutValidate(origCertificate);
                }
            }
            if (!String.IsNullOrEmpty(certificate.DuplicateFor)) {
                duplicateCertificate = this.GetCertificateByRefNo(certificate.DuplicateFor);
                if (duplicateCertificate != null) {
                    duplicateCertificate.HasDuplicate = null;
                    duplicateCertificate = updateModelWithoutValidate(duplicateCertificate);
                }
            }
            eraseModel(certificate);
        }

        #endregion
        #region IModel implementation
        /// <summary>
        /// Checks run in order and the first failure throws AppValidateException. The uniqueness
        /// queries run only after the field checks above them pass, and the base validation runs
        /// last.
        /// </summary>
        protected override Certificate validateModel(Certificate model, bool isNew) {
            // reference No required
            if (String.IsNullOrEmpty(model.ReferenceNo)) {
                throw new AppValidateException("error_certificate_validate_referenceNo_isEmpty");
            }
            // A BlankNo of 0 counts as missing; GenerateBlankNr returns 0 when it finds no free
            // number.
            if (model.BlankNo == 0) {
                throw new AppValidateException("error_certificate_validate_blankNo_isEmpty");
            }
            // Issued may not fall earlier than the window DateLessThen2Month checks, and may not
            // be before Declaration.
            if (DateUtilImpl.DateLessThen2Month(model.Issued) == DateUtilImpl.DateComparisonResult.Earlier) {
                throw new AppValidateException("error_certificate_validate_createdDateLess2Month");
            }
            if (DateTime.Compare(model.Issued, model.Declaration) < 0) {
                throw new AppValidateException("error_certificate_validate_createdLessThenDeclaration");
            }

            if (!this.CheckUniqueBlankNo(model.BlankNo, isNew)) {
                throw new AppValidateException("error_certificate_validate_blankNo_exsist");
            }
            // The arm's Belmevel index is formatted to three digits, the same width
            // GenerateReferenceNr uses.
            if (!this.CheckUniqueReferenceNo(model.ReferenceNo, model.Arm.Belmevel.Idx.ToString("000"), isNew)) {
                throw new AppValidateException("error_certificate_validate_referenceNo_exsist");
            }
            // Sender required

            if (String.IsNullOrEmpty(model.Sender)) {
                throw new AppValidateException("error_certificate_validate_sender_isEmpty");
            }

            // Sender address required
            if (String.IsNullOrEmpty(model.SenderAddress)) {
                throw new AppValidateException("error_certificate_validate_senderAddress_isEmpty");
            }
            if (String.IsNullOrEmpty(model.DeclaratorFio)) {
                throw new AppValidateException("error_certificate_validate_declaratorFio_isEmpty");
            }
            if (String.IsNullOrEmpty(model.Expert)) {
                throw new AppValidateException("error_certificate_validate_expert_isEmpty");
            }

            return base.validateModel(model, isNew);
        }

        /// <summary>
        /// Builds a LIKE pattern from the current year digits, the BELMEVEL index and the part of
        /// referenceNo after its first four characters, followed by "%". Corrupt certificates and
        /// rows outside the current year are ignored.
        /// </summary>
        public bool CheckUniqueReferenceNo(String referenceNo, String belmevelNr, bool isNew) {
            StringBuilder yearAndCountry = new StringBuilder();
            yearAndCountry.Append(DateUtil.GetLastNumOfYear());
            yearAndCountry.Append(belmevelNr);
            yearAndCountry.Append(referenceNo.Substring(4).Trim());
            yearAndCountry.Append("%");
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.LIKE, "ReferenceNo", false, false, null, yearAndCountry.ToString()));
            expressions.Add(new Expression(Condition.NOT_EQUAL_TO, "Status", false, false, null, (int)CertificateStatus.corrupt));
            expressions.Add(
                    new Expression(Condition.GREATER_THAN_OR_EQUAL_TO, "CreatedModified", false, false, null, DateUtil.BeginOfYear(DateTime.Now)));
            expressions.Add(new Expression(Condition.LOWER_THAN_OR_EQUAL_TO, "CreatedModified", false, false, null, DateUtil
                    .EndOfYear(DateTime.Now)));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            // A new certificate may match no row. An existing certificate counts as one of its own
            // matches, so only two or more matches fail it. For example, a single match gives
            // false when isNew is true and true when it is false.
            if (result != null && result.Count > 0) {
                if (isNew) {
                    return false;
                }
            }
            if (!isNew && result != null && result.Count > 1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks blank numbers across all arms, with no status or date filter, using the same
        /// new-versus-existing rule as CheckUniqueReferenceNo.
        /// </summary>
        public bool CheckUniqueBlankNo(int blankNo, bool isNew) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.EQUAL_TO, "BlankNo", false, false, null, blankNo));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                if (isNew) {
                    return false;
                }
            }
            if (!isNew && result != null && result.Count > 1) {
                return false;
            }
            return true;
        }
        #endregion
        #region ICertificateManager implementation

        /// <summary>
        /// Loads the arm's settings and counts up from LastBlankNr, returning the first number no
        /// certificate uses; each step costs one query. For LastBlankNr 100 with 101 taken, it
        /// returns 102. If 9999999 is checked and taken, it returns 0.
        /// </summary>
        public int GenerateBlankNr(Arm arm) {
            IArmManager armManager = ArmManager.Instance;
            armManager.LoadArmSettings(arm);
            int lastBlanlNr = arm.ArmSettings.GetInt("LastBlankNr");

            while (lastBlanlNr != 9999999) {
                lastBlanlNr++;
                if (this.CheckUniqueBlankNo(lastBlanlNr, true)) {
                    return lastBlanlNr;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the certificate itself and every certificate linked to its trimmed reference
        /// number through any of the four link fields. The finally block closes the session after
        /// the list is read, and also on failure.
        /// </summary>
        public IList<Certificate> GetRelatedCertificates(Certificate certificate) {
            try {
                IList<Certificate> result = null;
                IQuery query = SessionManager
                        .GetSession()
                        .CreateQuery(@"FROM Certificate AS certificate WHERE certificate.ReferenceNo = :refNr OR  
                    certificate.HasDuplicate = :refNr OR certificate.DuplicateFor = :refNr OR 
                    certificate.ReplacedBy = :refNr OR certificate.ReplacementFor = :refNr")
                        .SetParameter<String>("refNr", certificate.ReferenceNo.Trim());
                result = query.List<Certificate>();
                return result;
            } catch (AppException e) {
                throw e;
            } finally {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Loads the matching certificates and returns their count; a null or empty result gives 0.
        /// </summary>
        public int GetCountCertificatesByStatus(Arm arm, CertificateStatus status) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(
                    new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
            expressions.Add(new Expression(Condition.EQUAL_TO, "Status", false, false, null, (int)status));

            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                return result.Count;
            }
            return 0;
        }

        /// <summary>
        /// Builds or refreshes the search rows of all given certificates in one transaction with
        /// one commit at the end. A failure goes to the rollback path; anything other than an
        /// AppException is wrapped as error_background_searchcertificate_fill. The session is
        /// closed in finally.
        /// </summary>
        public void FillSearchCertificate(IList<Certificate> certificates) {
            ISession session = SessionManager.GetSession();
            ITransaction transaction = session.BeginTransaction();
            int counter = 0;
            int bashSize = certificates.Count / 100;
            try {
                foreach (Certificate item in certificates) {
                    if (counter == bashSize) {
                        counter = 0;
                    }
                    this.AddCertificateSearchItemInTransaction(session, item);
                    counter++;
                }
                session.Flush();
                transaction.Commit();
            } catch (AppException e) {
                this.SessionManager.RollbackTransaction();
                throw e;
            } catch (Exception e) {
                this.SessionManager.RollbackTransaction();
                throw new AppException("error_background_searchcertificate_fill", e);
            } finally {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// The search text is each item title with a space in front, so titles Milk and Salt give "
        /// Milk Salt". Certificates without titled items get no search row. An existing row, keyed
        /// by the certificate's Id, gets the new text; otherwise a new row is created in the same
        /// session.
        /// </summary>
        private void AddCertificateSearchItemInTransaction(ISession session, Certificate model) {
            String text = model.Items.Aggregate(String.Empty, (current, item) => current + " " + item.Title);
            if (String.IsNullOrEmpty(text.Trim())) {
                return;
            }
            ICertificateSearchManager manager = new CertificateSearchManager();
            CertificateSearch search = manager.FindModelByIdInSession(session, model.Id);
            if (search != null) {
                search.Title = text;
                manager.updateModelInTransaction(session, search);
                return;
            }
            search = new CertificateSearch(model.Id, text);
            manager.createModelInTransactionQuiet(session, search);
        }

        /// <summary>
        /// Same lookup as GetByBlankNr: the first certificate of the arm with that blank number, or
        /// null.
        /// </summary>
        public Certificate GetCertificateByBlankNr(Arm arm, int blankNr) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
            expressions.Add(new Expression(Condition.EQUAL_TO, "BlankNo", false, false, null, blankNr));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                return result[0];
            }
            return null;
        }

        /// <summary>
        /// Counts the arm's certificates with status 7, 10 or 11 issued between dateFrom and
        /// dateTo, grouped by status, using native SQL with named parameters.
        /// </summary>
        public CertificateStat GetCertificateStat(Arm arm, bool goodsCriteriaAnd, IList<String> goodsList, IList<String> exporterList, DateTime dateFrom, DateTime dateTo) {

            String query = @"select count(c.id) as ISSUEDCERTIFICATE, c.status as STATUS
                                from certificate c";
            String where = @" where (c.status = 7 or c.status = 10 or c.status = 11) and c.arm = :ArmId ";
            String groupby = " group by STATUS";
            
            String leftJoin = "";
            // Goods terms need the search table, joined on certificate id. They form one
            // parenthesised group joined by AND when goodsCriteriaAnd is true and by OR otherwise.
            // For two terms with OR, the clause reads " and ( lower(cs.Title) like :good0 or
            // lower(cs.Title) like :good1)".
            if (goodsList != null && goodsList.Count > 0) {
                leftJoin = " full outer join certificate_search cs on c.id = cs.id ";
                where = where + " and (";
                if (goodsCriteriaAnd) {
                    for (int i = 0; i < goodsList.Count; i++) {
                        if (i != 0) {
                            where += " and ";
                        }
                        where += " lower(cs.Title) like :good" + i;
                    }
                } else {
                    for (int i = 0; i < goodsList.Count; i++) {
                        if (i != 0) {
                            where += " or ";
                        }
                        where += " lower(cs.Title) like :good" + i;
                    }
                }
                where = where + ")";
            }
            // Exporter terms are always joined by AND, so a sender must contain every term.
            if (exporterList != null && exporterList.Count > 0) {
                where = where + " and (";
                for (int i = 0; i < exporterList.Count; i++) {
                    if (i == 0) {
                        where = where + " lower(c.Sender) like :sender" + i;
                    } else {
                        where = where + " and lower(c.Sender) like :sender" + i;
                    }
                }
                where = where + ")";
            }
            where = where + " and c.issued >= :DateFrom and c.issued <= :DateTo";
            String sqlquery = query + leftJoin + where + groupby;
            IList stats;
            ISession session;
            IQuery queryCount;

            try {
                session = SessionManager.GetSession();
                if (session == null) {
                    throw new AppException("error_database_connection");
                }
                queryCount = session.CreateSQLQuery(sqlquery);
                // The expression list is empty, so this call binds only the good and sender
                // patterns; ArmId and the date range are set next.
                AddQueryParams(queryCount, new List<Expression>(), goodsList, exporterList);
                queryCount.SetParameter<int>("ArmId", arm.Id)
                .SetParameter<DateTime>("DateFrom", dateFrom)
                .SetParameter<DateTime>("DateTo", dateTo);
                stats = queryCount.List();
            }
            catch (AppException e) {
                throw e;
            }
            catch (Exception e) {
                throw new AppException("error_get_certificate_stat", e);
            }

            // StatList is the list the query returned, so the loop below rewrites it in place.
            CertificateStat result = new CertificateStat()
                {
                    BelmevelInfo = arm.ArmIcod.IcodInfo.belmevelName,
                    Arm = arm.Idx + "",
                    DateFrom = dateFrom.ToShortDateString(),
                    DateTo = dateTo.ToShortDateString(),
                    LstExporters = exporterList,
                    LstGoods = goodsList,
                    StatList = stats
                };

            int totalCount = 0;
            IGlobalResourceManager rm = GlobalContextService.GetGlobalResourseManager();
            // Each row is [count, status]. The status code is replaced in place by its localized
            // description, and the counts are summed. For example, counts 3 and 2 for statuses 7
            // and 10 give a total of 5, which is appended as a closing row with a fixed label.
            foreach(Object[] value in result.StatList) {
                value[1] = rm.GetString(ExtentionCertificateStatus.GetDescription(ExtentionCertificateStatus.GetStatusByValue((int) value[1])));
                totalCount = totalCount + int.Parse(value[0].ToString());
            }

            result.StatList.Add(new Object[2] {totalCount, "ВСЕГО"});
            return result;
        }

        /// <summary>
        /// Passes straight through to the base implementation.
        /// </summary>
        public override Scroller<Certificate> getList(Scroller<Certificate> scroller, ICollection<Expression> expressions,
                ICollection<SortField> sortFields) {
            Scroller<Certificate> result = base.getList(scroller, expressions, sortFields);
            return result;
        }

        /// <summary>
        /// Returns one [status, count] row for each status the arm has, both read as Int32 through
        /// the declared scalars.
        /// </summary>
        public IList<Object[]> GetCertificatesStatusCount(Arm arm) {
            IQuery query = SessionManager
                        .GetSession()
                        .CreateSQLQuery("select c.status, count(c.id) from certificate c where c.arm=:armId group by c.status").AddScalar("status", NHibernateUtil.Int32).AddScalar("count", NHibernateUtil.Int32);
            return query.SetParameter<int>("armId", arm.Id).List<Object[]>();
        }

        /// <summary>
        /// Returns the first certificate of the arm matching blank number, reference number and
        /// status together, or null.
        /// </summary>
        public Certificate GetCertificateForChanges(Arm arm, int blankNr, string refNr, int status) {
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.EQUAL_TO, "Arm", false, false, null, arm));
            expressions.Add(new Expression(Condition.EQUAL_TO, "BlankNo", false, false, null, blankNr));
            expressions.Add(new Expression(Condition.EQUAL_TO, "ReferenceNo", false, false, null, refNr));
            expressions.Add(new Expression(Condition.EQUAL_TO, "Status", false, false, null, status));
            IList<Certificate> result = base.getList(null, expressions, null).RetList;
            if (result != null && result.Count > 0) {
                return result[0];
            }
            return null;
        }

        /// <summary>
        /// Sets sync to 0 on every certificate of every arm, so all of them show up in the unsync
        /// queries below.
        /// </summary>
        public void ResetCertSyncStatus() {
            IQuery queryResetSyncStatus = SessionManager.GetSession().CreateSQLQuery("update certificate as c set c.sync=0");
            queryResetSyncStatus.ExecuteUpdate();

        }

        /// <summary>
        /// A null count from GetUnsyncCount counts as false.
        /// </summary>
        public Boolean IsExistsUnsync(Arm arm) {
            int? count=this.GetUnsyncCount(arm);
            return (count.HasValue && count > 0);
        }

        /// <summary>
        /// Counts the arm's certificates with sync 0, leaving out status 12. The arm id is bound to
        /// the positional parameter.
        /// </summary>
        public int? GetUnsyncCount(Arm arm) {
            IQuery queryResetSyncStatus = SessionManager.GetSession().CreateSQLQuery("select count(*) from certificate as c where c.sync=0 and c.arm = ? and c.status <> 12")
               .AddScalar("count", NHibernateUtil.Int32).SetParameter<int>(0, arm.Id);
            var count = queryResetSyncStatus.UniqueResult<int?>();
            return count;
        }

        /// <summary>
        /// Lists, after a header line, the same rows GetUnsyncCount counts. Each line holds a
        /// running number from 1, the reference number, the blank number padded to seven digits (42
        /// becomes 0000042) and the localized status description.
        /// </summary>
        public StringBuilder GetUnsyncCertificatesToString(Arm arm) {
            StringBuilder syncList = new StringBuilder();
            syncList.AppendLine("Список не синхронизированных заключении:");
            IQuery queryResetSyncStatus = SessionManager.GetSession()
                                                        .CreateSQLQuery("select c.referenceno, c.blankno, c.status from certificate as c where c.sync=0 and c.arm = ? and c.status <> 12")
                                                        .SetParameter<int>(0, arm.Id);
            IList<Object[]> unsyncList=queryResetSyncStatus.List<Object[]>();
            int count=0;
            IGlobalResourceManager rm = GlobalContextService.GetGlobalResourseManager();
            foreach (Object[] row in unsyncList) {
                syncList.AppendFormat(" {0}   {1}   {2}   {3}", ++count, row[0], ((int)row[1]).ToString("0000000"), rm.GetString(ExtentionCertificateStatus.GetDescription((int)row[2]))).AppendLine();
            }
            return syncList;
        }

        /// <summary>
        /// Every update through this path marks the certificate as unsynced. UpdateSyncCertificate,
        /// which saves what has just been sent, goes past it.
        /// </summary>
        public override Certificate updateModelWithoutValidate(Certificate model) {
            model.Sync = 0;
            return base.updateModelWithoutValidate(model);
        }

        /// <summary>
        /// Entity version of the unsync query: the arm's certificates with Sync 0 and a status
        /// other than 12.
        /// </summary>
        public IList<Certificate> GetUnsyncCertificates(Arm arm) {
            var syncQuery = this.SessionManager.GetSession().CreateQuery("from Certificate c where c.Arm=:arm and c.Sync=0 and c.Status <> 12")
                .SetParameter<Arm>("arm", arm);
            IList<Certificate> syncList= syncQuery.List<Certificate>();
            return syncList;
        }
        #endregion
    }
}
