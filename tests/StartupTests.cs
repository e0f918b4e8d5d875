/*
 * Tests the workstation registration and settings handling that start-up runs after the key check.
 * StarterManager registers an arm and a key record from one key info. ArmSettingsHelper exposes
 * the current arm's settings, which ArmManager saves and reloads. Program's private
 * OnSetCurrentArm handler is invoked by reflection to check three things: it refuses a missing
 * arm, publishes the given one, and clears the reference-number range once the saved year is past.
 */
using System;
using System.Reflection;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// What the start-up does behind the key-file check: registering the workstation, and its
    /// settings as Program's arm handler prepares them.
    /// </summary>
    [Collection("Db")]
    public class StartupTests {

        /// <summary>
        /// Gives the session manager used to read stored rows in a new session.
        /// </summary>
        private readonly DbFixture db;

        public StartupTests(DbFixture db) {
            this.db = db;
            // Every test here starts from empty tables.
            db.ClearAllTables();
        }

        /// <summary>
        /// A new key info on each call, so the tests share no mutable instance.
        /// </summary>
        private static IcodInfo Icod() {
            return new IcodInfo { sertType = "Resolution TTC", belmevelNr = 7, belmevelName = "ТПП", armNr = 3,
                keyExpiration = new DateTime(2030, 1, 31) };
        }

        /// <summary>
        /// Program.OnSetCurrentArm, as FrmStarter's SetCurrentArm event calls it.
        /// </summary>
        private static void OnSetCurrentArm(Arm arm) {
            // Invoke wraps the handler's exceptions in TargetInvocationException. Rethrowing the
            // inner one lets Assert.Throws see the AppException itself.
            try {
                typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program")
                    .GetMethod("OnSetCurrentArm", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { null, new ChooseEventArgs<Arm>(arm) });
            } catch (TargetInvocationException e) {
                throw e.InnerException;
            }
        }

        [Fact]
        public void AddNewArmAndIcodRegisterTheWorkstation() {
            StarterManager manager = new StarterManager();
            // With no arm yet, AddNewIcod gives null. After AddNewArm the same call gives a record
            // tied to that arm.
            Assert.Null(manager.AddNewIcod(Icod(), @"C:\TTS\Data\i.cod"));
            Arm arm = manager.AddNewArm(Icod(), "1.2");
            Assert.Same(arm, manager.AddNewIcod(Icod(), @"C:\TTS\Data\i.cod").Arm);

            db.SessionManager.CloseSession();
            // armNr 3 becomes the arm's Idx and belmevelNr 7 its Belmevel's Idx, and the key info
            // comes back through ArmIcod.
            Arm stored = new ArmManager().GetArm();
            Assert.Equal(3, stored.Idx);
            Assert.Equal(7, stored.Belmevel.Idx);
            Assert.Equal("1.2", stored.Version);
            Assert.Equal("ТПП", stored.ArmIcod.IcodInfo.belmevelName);
            Assert.Equal(new DateTime(2030, 1, 31), stored.ArmIcod.IcodInfo.keyExpiration);
        }

        [Fact]
        public void ArmSettingsGetDefaultsAndReloadWhatWasSaved() {
            Arm arm = new StarterManager().AddNewArm(Icod(), "1.0");
            // InitDefaultArmSettings also makes the arm current, and ArmSettingsHelper reads from
            // the current arm.
            arm.ArmSettings.InitDefaultArmSettings(arm);
            Assert.Same(arm, GlobalContextService.GetCurrentArm());
            Assert.Equal("", ArmSettingsHelper.Expert);
            Assert.Equal(0, ArmSettingsHelper.ReferenceNrEnd);
            Assert.False(ArmSettingsHelper.ReferBlankNr);

            // A multi-line value must survive the save and reload.
            ArmSettingsHelper.Expert = "Иванов\nИ.И.";
            ArmSettingsHelper.ReferenceNrEnd = 500;
            ArmSettingsHelper.ReferBlankNr = true;
            ArmManager.Instance.SaveArmSettings(arm);
            // Unsaved changes are dropped by the reload
            ArmSettingsHelper.ReferenceNrEnd = 900;
            ArmManager.Instance.LoadArmSettings(arm);
            Assert.Equal("Иванов\nИ.И.", ArmSettingsHelper.Expert);
            Assert.Equal(500, ArmSettingsHelper.ReferenceNrEnd);
            Assert.True(ArmSettingsHelper.ReferBlankNr);
        }

        [Fact]
        public void ArmHandlerRefusesNoArmAndPublishesTheChosenOne() {
            // A null arm is refused with the key error_current_armundefined.
            Assert.Equal("error_current_armundefined", Assert.Throws<AppException>(() => OnSetCurrentArm(null)).Message);

            Arm arm = new StarterManager().AddNewArm(Icod(), "1.0");
            OnSetCurrentArm(arm);
            Assert.Same(arm, GlobalContextService.GetCurrentArm());
            // For a new arm the handler leaves BelmevelInfo as an empty string.
            Assert.Equal("", arm.ArmSettings.GetString("BelmevelInfo"));
        }

        [Fact]
        public void ArmHandlerResetsTheRangeOnceANewYearBegins() {
            Arm arm = new StarterManager().AddNewArm(Icod(), "1.0");
            // The first pass saves this year and expects the range 100 to 200 kept. The second
            // saves last year and expects both ends reset to 0 on the next handler run.
            foreach (int year in new[] { DateTime.Now.Year, DateTime.Now.Year - 1 }) {
                OnSetCurrentArm(arm);
                ArmSettingsHelper.RangeModifyYear = year;
                ArmSettingsHelper.ReferenceNrStart = 100;
                ArmSettingsHelper.ReferenceNrEnd = 200;
                ArmManager.Instance.SaveArmSettings(arm);

                OnSetCurrentArm(arm);
                Assert.Equal(year == DateTime.Now.Year ? 200 : 0, ArmSettingsHelper.ReferenceNrEnd);
                Assert.Equal(year == DateTime.Now.Year ? 100 : 0, ArmSettingsHelper.ReferenceNrStart);
            }
        }
    }
}
