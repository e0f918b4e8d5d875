/*
 * Covers three start-up steps. FrmStarter's private key-file check is invoked by reflection, and
 * its printed output is compared with the form's own resource text. Program.changeAlias must
 * rewrite aliases.conf in a temporary folder that the registry's database-instance value points at
 * during the test. FrmLogin must create the first user when the workstation has none and check the
 * password afterwards. Tests that change the executable's Data folder, the registry, or the
 * current arm and user restore the files and registry value they touched.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using Microsoft.Win32;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.Ui;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    [Collection("Db")]
    public class StarterTests {

        /// <summary>
        /// Used only by the login test, the one test here that clears tables.
        /// </summary>
        private readonly DbFixture db;

        public StarterTests(DbFixture db) {
            this.db = db;
        }

        /// <summary>
        /// Runs FrmStarter's key-file check; returns its result and what it printed.
        /// </summary>
        private static bool CheckIcod(out string printed, out string expected, string key) {
            // The form is disposed after the check, so its info box and resource manager are read
            // inside the using.
            using (FrmStarter starter = new FrmStarter()) {
                // CheckIcod is private and takes no arguments. The boxed bool is its verdict.
                bool result = (bool)typeof(FrmStarter).GetMethod("CheckIcod", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(starter, null);
                printed = Field<RichTextBox>(starter, "rtbInfo").Text;
                // The expected message comes from the form's resources by key, so the test holds
                // no copy of the text.
                expected = Field<ResourceManager>(starter, "localRm").GetString(key);
                return result;
            }
        }

        [Fact]
        public void KeyFileCheckRefusesMissingFile() {
            string printed, expected;
            // Relies on no key file being in the Data folder when it runs.
            Assert.False(CheckIcod(out printed, out expected, "label_app_icod_notexist_indatadir"));
            Assert.Contains(expected, printed);
        }

        [Fact]
        public void KeyFileCheckRefusesWrongType() {
            // The path as FrmStarter builds it; MONO_IOMAP maps the backslashes.
            string dir = Path.GetDirectoryName(Application.ExecutablePath) + @"\Data";
            // Remembers whether this test made the folder, so cleanup removes only what it
            // created.
            bool madeDir = !Directory.Exists(dir);
            Directory.CreateDirectory(dir);
            string file = dir + @"\i.cod";
            // Refuses to run over an existing key file, since the finally deletes it.
            Assert.False(File.Exists(file));
            try {
                // The key holds only a certificate type, and one the check does not accept.
                File.WriteAllText(file, "<IcodInfo><sertType>Other</sertType></IcodInfo>");
                string printed, expected;
                Assert.False(CheckIcod(out printed, out expected, "label_app_icod_certtype_wrong"));
                Assert.Contains(expected, printed);
            } finally {
                File.Delete(file);
                if (madeDir)
                    Directory.Delete(dir);
            }
        }

        [Fact]
        public void AliasFileKeepsItsOtherLinesWhenTheAliasIsSet() {
            // Program.changeAlias on an aliases.conf in code page 1251, in a folder the Firebird
            // instance value points at for the time of the test.
            Encoding cp1251 = Encoding.GetEncoding(1251);
            // A random folder under the temp path. The trailing slash lets file names be appended
            // directly.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir);
            File.WriteAllLines(dir + "aliases.conf", new[] { "# Базы данных", "TTSRFdb = /данные/DBTTS.FDB" }, cp1251);
            string[] lines;
            // Creates or opens the key and keeps the old DefaultInstance. The finally restores it
            // and deletes the temporary folder.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Firebird Project\Firebird Server\Instances")) {
                object instance = key.GetValue("DefaultInstance");
                try {
                    key.SetValue("DefaultInstance", dir);
                    typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program").GetMethod("changeAlias").Invoke(null, null);
                    lines = File.ReadAllLines(dir + "aliases.conf", cp1251);
                } finally {
                    key.SetValue("DefaultInstance", instance);
                    Directory.Delete(dir, true);
                }
            }
            // The two original lines, Cyrillic included, come back unchanged in code page 1251,
            // and a third alias line is appended.
            Assert.Equal(new[] { "# Базы данных", "TTSRFdb = /данные/DBTTS.FDB" }, lines.Take(2));
            Assert.StartsWith("TTSdb = ", lines[2]);
        }

        /// <summary>
        /// Fills login and password and presses OK through its handler. isHaveUsers tells the form
        /// whether users already exist.
        /// </summary>
        private static FrmLogin Login(bool isHaveUsers, string login, string password) {
            FrmLogin frm = new FrmLogin(isHaveUsers);
            Field<TextBox>(frm, "tbLogin").Text = login;
            Field<TextBox>(frm, "tbPassword").Text = password;
            Call(frm, "btnOk_Click");
            return frm;
        }

        [Fact]
        public void LoginCreatesFirstUserThenChecksPassword() {
            // Cleared here rather than in the constructor, since only this test needs an empty
            // database.
            db.ClearAllTables();
            Arm arm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 2, belmevelName = "ТПП" }, "1.0");
            GlobalContextService.SetCurrentArm(arm);
            // No current user, so success shows up as the user the form sets.
            GlobalContextService.SetCurrentUser(null);

            // With no users yet, the login and password entered become the first user.
            using (FrmLogin frm = Login(false, "ivanov", "secret"))
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("ivanov", GlobalContextService.GetCurrentUser().Login);
            Assert.Single(new UserProfileManager().GetUserListByArm(arm));

            GlobalContextService.SetCurrentUser(null);
            // With users present the login is null. A wrong password leaves no user and no OK
            // result, and a retry on the same form with the right password succeeds.
            using (FrmLogin frm = Login(true, null, "wrong")) {
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);
                Assert.Null(GlobalContextService.GetCurrentUser());
                Field<TextBox>(frm, "tbPassword").Text = "secret";
                Call(frm, "btnOk_Click");
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            Assert.Equal("ivanov", GlobalContextService.GetCurrentUser().Login);
        }
    }
}
