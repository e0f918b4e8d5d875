using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Framework.manager;
using NHibernate;
using Xunit;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// Shared setup of the database tests: the session factory is built once per run exactly as
    /// the program builds it (FrmStarter.AddHibernateClass, reached past the key-file check on an
    /// uninitialized FrmStarter), against the TTSRFdb alias of its fixed connection string.
    /// </summary>
    public class DbFixture {

        private static readonly object sync = new object();
        private static bool initialized;

        public DbFixture() {
            lock (sync) {
                if (initialized)
                    return;
                object starter = FormatterServices.GetUninitializedObject(typeof(FrmStarter));
                typeof(FrmStarter).GetMethod("AddHibernateClass", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(starter, null);
                initialized = true;
            }
        }

        public NHibernateSessionManager SessionManager {
            get { return NHibernateSessionManager.Instance; }
        }

        /// <summary>
        /// Closes the shared session and deletes every row of every user table (the program's and
        /// the framework's), so a test starts from an empty database.
        /// </summary>
        public void ClearAllTables() {
            SessionManager.CloseSession();
            ISession session = SessionManager.GetSession();
            using (ITransaction tx = session.BeginTransaction()) {
                IList<string> tables = session.CreateSQLQuery(
                        "select trim(rdb$relation_name) from rdb$relations where rdb$system_flag = 0 and rdb$view_blr is null")
                    .List<string>();
                foreach (string table in tables)
                    session.CreateSQLQuery("delete from " + table).ExecuteUpdate();
                tx.Commit();
            }
            SessionManager.CloseSession();
        }
    }

    /// <summary>
    /// Tests that use the database belong to this collection, so they never run in parallel.
    /// </summary>
    [CollectionDefinition("Db")]
    public class DbCollection : ICollectionFixture<DbFixture> {
    }
}
