/*
 * Reads certificate records through NHibernate for single lookups, paged search and per-status
 * statistics, on top of the framework's ORM model manager. Search and statistics use the same
 * filter scheme: a dictionary of Expression objects keyed by names such as "Arm", "SenderList" or
 * "IssuedFrom", where an optional filter is skipped when its entry or its value is null.
 * GetListForSearch builds its filter twice through GetCriteriaForSearch, first to count matches
 * and then to fetch one sorted page. GetCertificateStat repeats the title and sender logic on its
 * own criteria and counts certificates per status. A shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using JalvaTor.Brivaria_certificate.models;
using System.Collections;
using Expression = JalvaTor.Framework.util.Expression;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Менеджер для модели сертификата.
    /// </summary>
    public class CertificateDTOManager : OrmModelManager<CertificateDTO>, ICertificateDTOManager
    {
        /// <summary>
        /// Tells the generic OrmModelManager base which mapped entity type this manager works with.
        /// </summary>
        public override Type getModelClass()
        {
            return typeof (CertificateDTO);
        }
    
        /// <summary>
        /// The shared instance is created the first time Nested is touched, so the first read of
        /// Instance builds it.
        /// </summary>
        public static CertificateDTOManager Instance
        {
            get { return Nested.CertificateDTOManager; }
        }

        private class Nested
        {
            /// <summary>
            /// A static readonly field in a nested class is initialized by the runtime once, on
            /// first use of Nested.
            /// </summary>
            internal static readonly CertificateDTOManager CertificateDTOManager = new CertificateDTOManager();
        }

        /// <summary>
        /// Получить список сертификатов относящихся к сертификату.
        /// Используется для отображения информации для операции "изменить".
        /// </summary>
        /// <param name="certificate">Сертификат</param>
        /// <returns>Список сертификатов</returns>
        public IList<CertificateDTO> GetRelatedCertificates(CertificateDTO certificate)
        {
            try
            {
                IList<CertificateDTO> certificateList = null;
                // The single parameter refNr is compared with five columns, so the list holds the
                // certificate itself plus every record that names it as duplicate, original,
                // replacement or replaced one. ReferenceNo is trimmed first, so padded input still
                // matches, and a null ReferenceNo throws before any query runs.
                certificateList = SessionManager.GetSession().CreateQuery(
                    @"FROM CertificateDTO AS certificate WHERE certificate.ReferenceNo = :refNr OR  
                    certificate.HasDuplicate = :refNr OR certificate.DuplicateFor = :refNr OR 
                    certificate.ReplacedBy = :refNr OR certificate.ReplacementFor = :refNr")
                    .SetParameter("refNr", (certificate.ReferenceNo).Trim()).List<CertificateDTO>();

                return certificateList;
            }
            catch (Framework.exception.AppException ae)
            {
                // Application exceptions are passed on to the caller; the finally block still runs
                // first.
                throw ae;
            }
            finally
            {
                // The session is closed on every path, so the returned entities are no longer
                // attached to an open session.
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Получить сертификат по номеру.
        /// Используется для укороченных сертификатов.
        /// </summary>
        public CertificateDTO GetCertificateByRefNo(string refNo)
        {
            // Builds a single equality filter on ReferenceNo and runs it through the base class
            // getList with no scroller and no sorting.
            ICollection<Expression> expressions = new List<Expression>();
            expressions.Add(new Expression(Condition.Equally, "ReferenceNo", false, false, null,
                                           refNo));

            IList<CertificateDTO> certificateList = getList(null, expressions, null).RetList;
            // When several records share the number, the first one in list order is returned; no
            // match gives null.
            if (certificateList != null && certificateList.Count > 0)
            {
                return certificateList[0];
            }
            return null;
        }

        /// <summary>
        /// Returns one page of matching certificates in scroller.RetList and corrects
        /// scroller.StartPos so the page lies inside the result set.
        /// </summary>
        public Scroller<CertificateDTO> GetListForSearch(Scroller<CertificateDTO> scroller, IDictionary<string, Expression> expressions, ICollection<SortField> sorts)
        {
            var ses = NHibernateSessionManager.Instance.GetSession();
            var cr = GetCriteriaForSearch(expressions).GetExecutableCriteria(ses);
            // Count of matching ids. Setting this projection changes cr, which is why a fresh
            // criteria is built further down for the row query.
            var cntAll = cr.SetProjection(Projections.Count(Projections.Id())).UniqueResult<int>();
            // When the caller does not ask for a count, AllRowCount keeps its earlier value and
            // the paging below relies on it.
            if (scroller.GetAllRowCount)
            {
                scroller.AllRowCount = cntAll;
            }
            int startPos = scroller.StartPos;
            int rowCount = scroller.RowCount;

            int allCountInDB = (int)scroller.AllRowCount;

            // A row count of zero or less means all rows on one page.
            if (rowCount <= 0)
                rowCount = allCountInDB;
            // Moves the start back so the page ends at the last row. Example: 25 rows, page of 10,
            // start 20 gives 25 - 10 = 15, so rows 15 to 24 are shown.
            if (startPos > allCountInDB - rowCount)
                startPos = allCountInDB - rowCount;
            // With fewer rows than a page, say 5 rows and a page of 10, the line above gives -5,
            // and this resets it to 0.
            if (startPos < 0)
                startPos = 0;
            scroller.StartPos = startPos;
            
            // A new executable criteria without the count projection, so List returns entities and
            // not the number.
            cr = GetCriteriaForSearch(expressions).GetExecutableCriteria(ses);
            // Sort fields are applied in collection order, so the first one is the main key.
            foreach (var s in sorts)
            {
                cr.AddOrder(s.Orders == SortField.Order.Asc ? Order.Asc(s.FieldName) : Order.Desc(s.FieldName));
            }
            cr.SetFirstResult(startPos);
            cr.SetMaxResults(rowCount);
            scroller.RetList = cr.List<CertificateDTO>();
            return scroller;
        }

        /// <summary>
        /// Turns the filter dictionary into detached criteria. Every key read here must be present
        /// in the dictionary, even if its Expression is null, because the indexer throws on an
        /// absent key.
        /// </summary>
        private DetachedCriteria GetCriteriaForSearch(IDictionary<string, Expression> expressions)
        {
            // Новый критерий
            var criteria = DetachedCriteria.For<CertificateDTO>("c");

            // The Arm filter is always applied and its entry is not null-checked, so it has to be
            // supplied.
            criteria.Add(Restrictions.Eq("Arm", expressions["Arm"].ExpValue));

            if (expressions["CertificateItem.Title"] != null &&
                expressions["CertificateItem.Title"].ExpValue != null)
            {
                // Titles are matched against CertificateSearch rows, not the certificate itself,
                // and the matching ids feed an IN subquery.
                var titles = expressions["CertificateItem.Title"].ExpValue as IList<string>;
                var extraCr = DetachedCriteria.For<CertificateSearch>();
                // A true "Or" flag means any title may match; a false or missing flag means all
                // titles must match. Each title is a case-insensitive substring match.
                if (expressions["CertificateItem.Title.Or"] != null &&
                    expressions["CertificateItem.Title.Or"].ExpValue != null &&
                    (bool)expressions["CertificateItem.Title.Or"].ExpValue)
                {
                    var disj = Restrictions.Disjunction();
                    foreach (var item in titles)
                    {
                        disj.Add(Restrictions.InsensitiveLike("Title", "%" + item + "%"));
                    }
                    extraCr.Add(disj);
                }
                else
                {
                    var conj = Restrictions.Conjunction();
                    foreach (var item in titles)
                    {
                        conj.Add(Restrictions.InsensitiveLike("Title", "%" + item + "%"));
                    }
                    extraCr.Add(conj);
                }
                // The subquery returns only ids, which is the shape Property.In needs.
                extraCr.SetProjection(Projections.ProjectionList().Add(Projections.Property("Id")));
                criteria.Add(Property.ForName("Id").In(extraCr));
            }

            if (expressions["SenderList"] != null &&
                expressions["SenderList"].ExpValue != null)
            {
                var senders = expressions["SenderList"].ExpValue as IList<string>;
                // Senders use the same any or all rule as titles, but are matched directly on the
                // certificate's Sender column.
                if (expressions["SenderListOr"] != null &&
                    expressions["SenderListOr"].ExpValue != null &&
                    (bool)expressions["SenderListOr"].ExpValue)
                {
                    var disj = Restrictions.Disjunction();
                    foreach (var item in senders)
                    {
                        disj.Add(Restrictions.InsensitiveLike("Sender", "%" + item + "%"));
                    }
                    criteria.Add(disj);
                }
                else
                {
                    var conj = Restrictions.Conjunction();
                    foreach (var item in senders)
                    {
                        conj.Add(Restrictions.InsensitiveLike("Sender", "%" + item + "%"));
                    }
                    criteria.Add(conj);
                }
            }
            if (expressions["ReferenceNo"] != null &&
                expressions["ReferenceNo"].ExpValue != null)
            {
                // Like is used without added wildcards, so any % in the value comes from the
                // caller, and unlike the Sender and Expert filters it is not made
                // case-insensitive.
                criteria.Add(Restrictions.Like("ReferenceNo", expressions["ReferenceNo"].ExpValue));
            }
            if (expressions["BlankNo"] != null &&
                expressions["BlankNo"].ExpValue != null)
            {
                criteria.Add(Restrictions.Eq("BlankNo", expressions["BlankNo"].ExpValue));
            }

            // CreatedFrom and CreatedTo are inclusive bounds on Created; either may be given
            // alone.
            if (expressions["CreatedFrom"] != null &&
                expressions["CreatedFrom"].ExpValue != null)
            {
                criteria.Add(Restrictions.Ge("Created", expressions["CreatedFrom"].ExpValue));
            }

            if (expressions["CreatedTo"] != null &&
                expressions["CreatedTo"].ExpValue != null)
            {
                criteria.Add(Restrictions.Le("Created", expressions["CreatedTo"].ExpValue));
            }

            if (expressions["Expert"] != null &&
                expressions["Expert"].ExpValue != null)
            {
                // The expert name is matched case-insensitively anywhere within the Expert field.
                criteria.Add(Restrictions.InsensitiveLike("Expert", "%" + expressions["Expert"].ExpValue + "%"));
            }
            if (expressions["Status"] != null &&
                expressions["Status"].ExpValue != null)
            {
                criteria.Add(Restrictions.Eq("Status", expressions["Status"].ExpValue));
            }
            return criteria;
        }

        /// <summary>
        /// Counts certificates per status for one arm, optionally filtered by titles, senders and
        /// an issue date range. The result carries the filters for display and ends with a total
        /// row.
        /// </summary>
        public CertificateStat GetCertificateStat(IDictionary<string, Expression> expressions)
        {
            var session = NHibernateSessionManager.Instance.GetSession();
            var cr = session.CreateCriteria<CertificateDTO>("c");

            // The arm is needed again below for the Belmevel text and its index, so a missing Arm
            // value fails at that point.
            var arm = expressions["Arm"].ExpValue as Arm;
            cr.Add(Restrictions.Eq("Arm", arm));
            // Unlike GetCriteriaForSearch, titles and senders are read without a null check on the
            // entry, and an empty list adds no filter.
            var titles = expressions["CertificateItem.Title"].ExpValue as IList<string>;
            if (titles != null && titles.Count > 0)
            {
                var extraCr = DetachedCriteria.For<CertificateSearch>();
                if (expressions["CertificateItem.Title.Or"] != null &&
                    expressions["CertificateItem.Title.Or"].ExpValue != null &&
                    (bool)expressions["CertificateItem.Title.Or"].ExpValue)
                {
                    var disj = Restrictions.Disjunction();
                    foreach (var item in titles)
                    {
                        disj.Add(Restrictions.InsensitiveLike("Title", "%" + item + "%"));
                    }
                    extraCr.Add(disj);
                }
                else
                {
                    var conj = Restrictions.Conjunction();
                    foreach (var item in titles)
                    {
                        conj.Add(Restrictions.InsensitiveLike("Title", "%" + item + "%"));
                    }
                    extraCr.Add(conj);
                }
                extraCr.SetProjection(Projections.ProjectionList().Add(Projections.Property("Id")));
                cr.Add(Property.ForName("Id").In(extraCr));
            }
            var senders = expressions["SenderList"].ExpValue as IList<string>;
            if (senders != null && senders.Count > 0)
            {
                if (expressions["SenderListOr"] != null &&
                    expressions["SenderListOr"].ExpValue != null &&
                    (bool)expressions["SenderListOr"].ExpValue)
                {
                    var disj = Restrictions.Disjunction();
                    foreach (var item in senders)
                    {
                        disj.Add(Restrictions.InsensitiveLike("Sender", "%" + item + "%"));
                    }
                    cr.Add(disj);
                }
                else
                {
                    var conj = Restrictions.Conjunction();
                    foreach (var item in senders)
                    {
                        conj.Add(Restrictions.InsensitiveLike("Sender", "%" + item + "%"));
                    }
                    cr.Add(conj);
                }
            }

            // Without an IssuedFrom value the date stays DateTime's default value, and that
            // default is what DateFrom shows.
            var dateFrom = new DateTime();
            if (expressions["IssuedFrom"] != null &&
                expressions["IssuedFrom"].ExpValue != null)
            {
                dateFrom = expressions["IssuedFrom"].ExpValue is DateTime ? (DateTime)expressions["IssuedFrom"].ExpValue : new DateTime();
                cr.Add(Restrictions.Ge("Issued", expressions["IssuedFrom"].ExpValue));
            }
            var dateTo = new DateTime();
            if (expressions["IssuedTo"] != null &&
                expressions["IssuedTo"].ExpValue != null)
            {
                dateTo = expressions["IssuedTo"].ExpValue is DateTime ? (DateTime)expressions["IssuedTo"].ExpValue : new DateTime();
                cr.Add(Restrictions.Le("Issued", expressions["IssuedTo"].ExpValue));
            }

            // Only certificates whose status is 7, 10 or 11 are counted.
            cr.Add(Restrictions.In("Status", new int[] { 7, 10, 11 }));

            // Groups by Status and counts ids, so each row of the list is an object array of
            // status value and count.
            cr.SetProjection(Projections.ProjectionList()
                              .Add(Projections.GroupProperty("Status"))
                              .Add(Projections.Count("Id")));
            var retList = cr.List();

            // The filter lists are handed on as they are, so LstExporters and LstGoods may be null
            // when no filter was given.
            var rslt = new CertificateStat
                {

                    BelmevelInfo = arm.ArmIcod.IcodInfo.belmevelName,
                    Arm = arm.Idx.ToString(),
                    DateFrom = dateFrom.ToShortDateString(),
                    DateTo = dateTo.ToShortDateString(),
                    LstExporters = senders,
                    LstGoods = titles,
                    StatList = retList
                };

            var total = 0;
            var curLoc = GlobalContextService.GetGlobalResourseManager();
            foreach (object[] obj in rslt.StatList)
            {
                // Replaces the numeric status in place with its localized description in upper
                // case, looked up from the resource manager through the status enum helpers.
                obj[0] = curLoc.GetString(ExtentionCertificateStatus.GetDescription(ExtentionCertificateStatus.GetStatusByValue((int)obj[0]))).ToUpper();
                // The count is parsed from its text form, so any numeric type returned by the
                // query is accepted. Example: rows with counts 3 and 2 give a total of 5.
                total += int.Parse(obj[1].ToString());

            }
            // The closing row sums all status counts and is appended after the per-status rows.
            rslt.StatList.Add(new object[] { "ВСЕГО", total });
            return rslt;
        }
    }
}
