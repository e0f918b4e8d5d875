using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Brivaria_certificate.util.xml;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.settings;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using NHibernate;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// Shared setup of the database tests: the session factory is built once per run exactly as
    /// the program builds it (FrmStarter.AddHibernateClass, reached past the key-file check on an
    /// uninitialized FrmStarter), against the TTSRFdb alias of its connection string in app.config; the
    /// state the start-up leaves behind the key check, and the certificates and rows the tests save.
    /// </summary>
    public class DbFixture {

        /// <summary>
        /// Where the central-office stand-in (started by scripts/test.sh) keeps the packages it received.
        /// </summary>
        internal static readonly string Received = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/central-office/received");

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

        /// <summary>
        /// Empties the database and sets up what the start-up leaves behind the key-file check: the
        /// program settings, the resources, the reference file schemas, the registered workstation
        /// with its key file and default settings as the current one, and a signed-in user.
        /// </summary>
        public Arm BehindKeyCheck() {
            ClearAllTables();
            typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program").GetField("appSettings")
                .SetValue(null, AppSettings.Instance);
            GlobalContextService.SetGlobalResourseManager(new GlobalResourceManager(new CultureInfo("ru-RU")));
            XmlParser.Init();
            IcodInfo icod = new IcodInfo { sertType = "Resolution TTC", belmevelNr = 7, armNr = 2, belmevelName = "ТПП" };
            StarterManager starter = new StarterManager();
            Arm arm = starter.AddNewArm(icod, "1.0");
            starter.AddNewIcod(icod, "i.cod");
            arm.ArmSettings.InitDefaultArmSettings(arm);
            GlobalContextService.SetCurrentUser(new UserProfileManager().createModel(
                new UserProfile { Arm = arm, Login = "expert", Password = "secret" }));
            return arm;
        }

        /// <summary>
        /// Saves reference numbers 1 to 999 and the last blank number used as the arm's settings;
        /// with referBlankNr the blank numbers are given out with the reference numbers.
        /// </summary>
        internal static void Numbering(Arm arm, int lastBlankNr, bool referBlankNr) {
            arm.ArmSettings.SetInt("ReferenceNrStart", 1);
            arm.ArmSettings.SetInt("ReferenceNrEnd", 999);
            arm.ArmSettings.SetInt("LastBlankNr", lastBlankNr);
            arm.ArmSettings.SetBool("ReferBlankNr", referBlankNr);
            ArmManager.Instance.SaveArmSettings(arm);
        }

        internal static string Ref(int nr, string post = "007") {
            return DateUtil.GetLastNumOfYear() + post + nr.ToString("000000");
        }

        internal static Certificate NewCert(Arm arm, int nr, CertificateStatus status = CertificateStatus.PROJECT, params string[] titles) {
            DateTime now = DateTime.Now;
            Certificate cert = new Certificate { Arm = arm, ReferenceNo = Ref(nr), BlankNo = nr, Status = (int)status, Sender = "Acme",
                SenderAddress = "Minsk", DeclaratorFio = "Ivanov", Expert = "Petrov", Created = now, Issued = now, Declaration = now };
            foreach (string title in titles.DefaultIfEmpty("Salt"))
                cert.Items.Add(new CertificateItem { Title = title, Certificate = cert });
            return cert;
        }

        /// <summary>
        /// Saves as it stands, without the manager's rules, and starts a fresh session.
        /// </summary>
        internal static T Raw<T>(T model) {
            NHibernateSessionManager.Instance.CloseSession();
            ISession session = NHibernateSessionManager.Instance.GetSession();
            using (ITransaction tx = session.BeginTransaction()) {
                session.SaveOrUpdate(model);
                tx.Commit();
            }
            NHibernateSessionManager.Instance.CloseSession();
            return model;
        }

        internal static void Sql(string sql, params object[] args) {
            ISession session = NHibernateSessionManager.Instance.GetSession();
            using (ITransaction tx = session.BeginTransaction()) {
                IQuery query = session.CreateSQLQuery(sql);
                for (int i = 0; i < args.Length; i++)
                    query.SetParameter(i, args[i]);
                query.ExecuteUpdate();
                tx.Commit();
            }
            NHibernateSessionManager.Instance.CloseSession();
        }

        /// <summary>
        /// The certificate as stored, read in a fresh session (null once deleted).
        /// </summary>
        internal static Certificate Reload(Certificate cert) {
            NHibernateSessionManager.Instance.CloseSession();
            return CertificateManager.Instance.findModelById(cert.Id);
        }

        internal static int ReceivedCount() {
            return Directory.GetFiles(Received).Length;
        }

        /// <summary>
        /// The package the office kept last.
        /// </summary>
        internal static string LastReceived() {
            return File.ReadAllText(Directory.GetFiles(Received).Max());
        }
    }

    /// <summary>
    /// Tests that use the database belong to this collection, so they never run in parallel.
    /// </summary>
    [CollectionDefinition("Db")]
    public class DbCollection : ICollectionFixture<DbFixture> {
    }
}
