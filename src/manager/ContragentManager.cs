/*
 * Stores Contragent entities through NHibernate sessions handed out by SessionManager, and exposes
 * them as one lazily built shared instance. Each interface operation closes the session in a
 * finally block, so the next call asks GetSession again. The two write operations run their work
 * in a transaction and roll it back on any exception. They rethrow an AppException unchanged and
 * wrap any other exception with a message key.
 */
using System;

using NHibernate;
using NHibernate.Criterion;

using JalvaTor.Framework.manager;
using JalvaTor.Framework.exception;

using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.manager
{
    public class ContragentManager : OrmModelManager<Contragent>, IContragentManager
    {
        public static ContragentManager Instance {
			get { return Nested.ContragentManager; }
		}

        /// <summary>
        /// The empty static constructor stops the nested type from being initialized early, so the
        /// shared manager is created only when Instance is first read.
        /// </summary>
        private class Nested
		{
			static Nested()
			{
			}
			internal static readonly ContragentManager ContragentManager = new ContragentManager();		
		}


        /* Получить класс - модель. */
        public override Type getModelClass()
        {
            return typeof(Contragent);
        }


        public Contragent InsertNew(string value, uint type)
        {
            return null;
        }

        #region IContragentManager implementation

        public void FillContragentList() {

			try {
                ISession session = SessionManager.GetSession();

                if (session == null)
                    throw new AppException("error_database_connection");

                // The delete and the insert run in one transaction, so a failed insert also undoes
                // the delete.
                SessionManager.BeginTransaction();

                // очищаем
                var query = session.CreateSQLQuery(
                            @"Delete from CONTRAGENT");
                query.UniqueResult();

                // наполняем
                query = session.CreateSQLQuery(
                @"insert into contragent (id, Title, Address, Inn) select next value for GEN_CONTRAGENT_ID, Title, Address, Inn from ( select distinct trim(coalesce(sender, '')) title, trim(coalesce(senderAddress, '')) address, trim(coalesce(senderInn, '')) inn from certificate where char_length(trim(coalesce(sender, ''))) > 0 and certificate.status = 7 )c");
                query.UniqueResult();

                session.Flush();
                SessionManager.CommitTransaction();
			}
			catch (AppException appEx) {
                SessionManager.RollbackTransaction();
				throw appEx;
			}
			catch (Exception ex) {
                SessionManager.RollbackTransaction();
				throw new AppException("error_system", ex);
			}
			finally {
				SessionManager.CloseSession();
			}
		}

        public void Clear() {
			try {
                SessionManager.GetSession();
                SessionManager.BeginTransaction();
                // Given a query string, NHibernate loads each matching entity and then deletes
                // them one by one.
                SessionManager.GetSession().Delete("from Contragent");
                SessionManager.GetSession().Flush();
                SessionManager.CommitTransaction();
			}
			catch (AppException appEx) {
                SessionManager.RollbackTransaction();
				throw appEx;
			}
			catch (Exception ex) {
                SessionManager.RollbackTransaction();
				throw new AppException("system_error", ex);
			}
			finally {
				SessionManager.CloseSession();
			}
		}

        public bool IsElementByTitleExists(string title)
        {
            try
            {
                long count = SessionManager.GetSession().CreateQuery("select count(o) from Contragent o where o.Title=:title")
                    .SetParameter("title", title)
                    .UniqueResult<long>();
                return count > 0;
            }
            catch (AppException appEx)
            {
                throw appEx;
            }
            catch (Exception ex)
            {
                throw new AppException("system_error", ex);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }

	    #endregion IContragentManager implementation
    }
}
