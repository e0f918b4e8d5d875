using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;
using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager {

    /// <summary>
    /// Holds the NHibernate configuration, the session factory and the one session that every
    /// manager shares. The session stays open across commits until CloseSession; the next
    /// GetSession then opens a fresh one.
    /// </summary>
    public class NHibernateSessionManager {

        private static readonly NHibernateSessionManager instance = new NHibernateSessionManager();

        public static NHibernateSessionManager Instance {
            get { return instance; }
        }

        /// <summary>
        /// Comes with the Firebird dialect and driver and the framework's own classes; the
        /// application adds its classes and the connection string before InitSessionFactory.
        /// </summary>
        public Configuration cfg = new Configuration();

        private ISessionFactory sessionFactory;
        private ISession session;

        private NHibernateSessionManager() {
            cfg.SetProperty(Environment.Dialect, typeof(FirebirdDialect).AssemblyQualifiedName);
            cfg.SetProperty(Environment.ConnectionDriver, typeof(FirebirdClientDriver).AssemblyQualifiedName);
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(Arm)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(Belmevel)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(ArmSettings)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(ArmIcod)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(ArmFileVersion)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(UserProfile)));
            cfg.AddInputStream(HbmSerializer.Default.Serialize(typeof(ArmSyncInfo)));
        }

        /// <summary>
        /// Builds the factory from cfg as it stands; NHibernate rejects a class mapped twice, so
        /// this runs once.
        /// </summary>
        public void InitSessionFactory() {
            sessionFactory = cfg.BuildSessionFactory();
        }

        /// <summary>
        /// The current shared session, opened when there is none. Null before InitSessionFactory.
        /// </summary>
        public ISession GetSession() {
            if (sessionFactory == null)
                return null;
            if (session == null || !session.IsOpen)
                session = sessionFactory.OpenSession();
            return session;
        }

        public void BeginTransaction() {
            GetSession().BeginTransaction();
        }

        /// <summary>
        /// Commits the current transaction; the session stays open.
        /// </summary>
        public void CommitTransaction() {
            GetSession().GetCurrentTransaction().Commit();
        }

        /// <summary>
        /// Rolls back whatever transaction the shared session has open, also one begun directly
        /// on the session; does nothing when there is none.
        /// </summary>
        public void RollbackTransaction() {
            ITransaction transaction = session != null && session.IsOpen ? session.GetCurrentTransaction() : null;
            if (transaction != null && transaction.IsActive)
                transaction.Rollback();
        }

        /// <summary>
        /// Closes the shared session; its entities become detached.
        /// </summary>
        public void CloseSession() {
            if (session != null && session.IsOpen)
                session.Close();
            session = null;
        }
    }
}
