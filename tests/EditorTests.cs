using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.controls;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.settings;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The certificate editor with its pages and rows, behind the key-file check: a registered
    /// workstation with its settings and a signed-in user, as the start-up leaves them. Text is
    /// typed into the boxes and the menu items are run through their handlers.
    /// </summary>
    [Collection("Db")]
    public class EditorTests : IDisposable {

        private FrmWysiwygEditor editor;

        public EditorTests(DbFixture db) {
            db.ClearAllTables();
            typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program").GetField("appSettings")
                .SetValue(null, AppSettings.Instance);
            GlobalContextService.SetGlobalResourseManager(new GlobalResourceManager(new CultureInfo("ru-RU")));
            IcodInfo icod = new IcodInfo { sertType = "Resolution TTC", belmevelNr = 7, armNr = 2, belmevelName = "ТПП" };
            StarterManager starter = new StarterManager();
            Arm arm = starter.AddNewArm(icod, "1.0");
            starter.AddNewIcod(icod, "i.cod");
            arm.ArmSettings.InitDefaultArmSettings(arm);
            ArmSettingsHelper.ReferenceNrStart = 1;
            ArmSettingsHelper.ReferenceNrEnd = 999;
            ArmSettingsHelper.ReferBlankNr = true;
            ArmManager.Instance.SaveArmSettings(arm);
            GlobalContextService.SetCurrentUser(new UserProfileManager().createModel(
                new UserProfile { Arm = arm, Login = "expert", Password = "secret" }));
        }

        public void Dispose() {
            if (editor != null)
                editor.Dispose();
        }

        private static T Field<T>(object form, string name) {
            Type type = form.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Call(object form, string name) {
            form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        private void Open(uint mode, Certificate cert) {
            editor = new FrmWysiwygEditor(mode, cert) { currentAction = new CertificateListAction() };
            editor.Show();
        }

        /// <summary>
        /// Types text into a row's box, as leaving the box then writes it to the row's item.
        /// </summary>
        private static void Type(MacroString row, string box, string text) {
            TextBoxBase tb = Field<TextBoxBase>(row, box);
            tb.Text = text;
            tb.DataBindings["Text"].WriteValue();
        }

        private static string Lines(int from, int to) {
            return string.Join("\n", Enumerable.Range(from, to - from + 1).Select(i => "Строка " + i));
        }

        private string Layout() {
            return string.Join(" | ", editor.pages.Select(p => string.Join(",", p.msList.Select(m => {
                CertificateItem item = (CertificateItem)m.bsCertificateItem.DataSource;
                return (item.Title ?? "").Split('\n').First() + "/" + (item.Title ?? "").Split('\n').Length + "@" + m.Height;
            }))));
        }

        [Fact]
        public void Explore() {
            Open(0, new Certificate());
            Page page1 = editor.pages[0];
            Console.WriteLine("table " + page1.table_height_px + " " + Layout());
            MacroString row = page1.msList[0];
            Type(row, "tbTitle", "Соль");
            Console.WriteLine(Layout());
            Call(row, "mi_ms_add_Click");
            Type(page1.msList[1], "tbTitle", Lines(1, 80));
            Console.WriteLine(Layout());
            Call(row, "mi_ms_add_Click");
            Console.WriteLine(Layout());
            foreach (Page p in editor.pages) foreach (MacroString m in p.msList) Console.WriteLine("[" + ((CertificateItem)m.bsCertificateItem.DataSource).Title.Replace("\n", "|") + "] box=" + Field<RichTextBox>(m, "tbTitle").Text.Replace("\n", "|"));
        }
    }
}
