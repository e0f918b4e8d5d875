/*
 * Gives NHibernate-based database access for Goods: it rebuilds the table from certificate item
 * titles, deletes every entry, and checks whether a title exists. Each method gets its session
 * from SessionManager, wraps non-application errors in AppException and closes the session in
 * finally. A single shared instance is exposed through Instance.
 */
using NHibernate;
using System;
using System.Linq;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.exception;
using JalvaTor.Brivaria_certificate.util;

namespace JalvaTor.Brivaria_certificate.manager
{
    public class GoodsManager : OrmModelManager<Goods>, IGoodsManager
    {
        /// <summary>
        /// The runtime initializes the nested class's static field once, on first use of Instance,
        /// which gives a lazy, thread-safe single instance.
        /// </summary>
        private static class Nested
        {
            internal static readonly GoodsManager GoodsManager = new GoodsManager();
        }

        public static GoodsManager Instance
        {
            get
            {
                return Nested.GoodsManager;
            }
        }

        public override Type getModelClass()
        {
            return typeof(Goods);
        }

        /// <summary>
        /// Rebuilds Goods in one transaction. It deletes every row, then inserts one row per
        /// distinct non-null title of items whose certificate has status 7, taking IDs from the
        /// GEN_goods_ID sequence. DISTINCT applies to titles as stored.
        /// </summary>
        public void FillGoods()
        {
            try
            {
                ISession session = SessionManager.GetSession();
                if (session == null)
                {
                    throw new AppException("error_database_connection");
                }
                SessionManager.BeginTransaction();
                IQuery query = session.CreateSQLQuery("Delete from GOODS");
                // UniqueResult is used here only to run the statement, and its result is ignored.
                query.UniqueResult();
                query = session.CreateSQLQuery("insert into goods (id, title) select next value for GEN_goods_ID, title from ( select distinct ci.title as title from certificate_item ci inner join certificate as cert on cert.ID = ci.certificate and cert.status = 7 where ci.title is not null and not exists( select id from goods g where lower(trim(g.title)) = lower(trim(ci.title)) ) )");
                
                query.UniqueResult();
                session.Flush();
                SessionManager.CommitTransaction();
            }
            catch (AppException e)
            {
                // A null session also lands here, so rollback is called even though no transaction
                // was begun.
                SessionManager.RollbackTransaction();
                throw e;
            }
            catch (Exception e)
            {
                SessionManager.RollbackTransaction();
                throw new AppException("error_system", e);
                
            }
            finally
            {
                SessionManager.CloseSession();
            }
            
        }

        /// <summary>
        /// Uses the HQL overload of ISession.Delete, which loads each Goods and removes it one by
        /// one rather than issuing a single SQL DELETE.
        /// </summary>
        public void Clear()
        {
            try
            {
                SessionManager.GetSession();
                SessionManager.BeginTransaction();
                SessionManager.GetSession().Delete("from Goods");
                SessionManager.GetSession().Flush();
                SessionManager.CommitTransaction();
            }
            catch (AppException e)
            {
                SessionManager.RollbackTransaction();
                throw e;
            }
            catch (Exception e)
            {
                SessionManager.RollbackTransaction();
                throw new AppException("system_error", e);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Compares Title exactly as stored, without the lower/trim normalization used in
        /// FillGoods. HQL count returns a long, hence UniqueResult&lt;long&gt;.
        /// </summary>
        public bool IsElementByTitleExists(string title)
        {
            try
            {
                var count = SessionManager.GetSession()
                    .CreateQuery("select count(o) from Goods o where o.Title=:title")
                    .SetParameter("title", title)
                    .UniqueResult<long>();
                return count > 0;
            }
            catch (AppException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new AppException("system_error", e);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }
    }
}
