/*
 * Drives the certificate editor's SIM button on a new certificate behind the key-file check. The
 * editor's private handlers are invoked through reflection. While a handler runs, an
 * Application.Idle callback answers the SIM dialog it opens and reads any error message box. A
 * successful download must fill the header fields and goods rows while keeping the blank and
 * reference numbers, and saving must then store them. A refused download must show its message and
 * leave the certificate untouched.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Brivaria_certificate.Tests.Ui;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The editor's SIM button: a document downloaded from the SIM stand-in (started by
    /// scripts/test.sh) through FrmSimConnection, behind the key-file check.
    /// </summary>
    [Collection("Db")]
    public class SimTests : IDisposable {

        /// <summary>
        /// Shown before any handler runs and disposed after each test.
        /// </summary>
        private readonly FrmWysiwygEditor editor;

        public SimTests(DbFixture db) {
            Numbering(db.BehindKeyCheck(), 0, true);
            // A new certificate, as the main window opens it
            editor = new FrmWysiwygEditor(0, new Certificate()) { currentAction = new CertificateListAction() };
            editor.Show();
        }

        public void Dispose() {
            editor.Dispose();
        }

        /// <summary>
        /// Runs the editor's handler; the SIM dialog it opens gets the document id (and the
        /// service address, when given) and downloads once, and is then closed if still open.
        /// Gives the text of the error message shown meanwhile, closing it, or null.
        /// </summary>
        private string Run(string handler, string id = null, string simUrl = null) {
            // shown keeps the text of an error box. downloaded makes the download button be
            // pressed only once, so a later idle with the dialog still open closes it instead.
            string shown = null;
            bool downloaded = false;
            // Idle fires repeatedly while the modal dialogs run their message loop. An error box
            // is handled first, so a failed download's message is read before the SIM dialog is
            // closed.
            EventHandler idle = (s, e) => {
                FrmErrorMessage message = Application.OpenForms.OfType<FrmErrorMessage>().FirstOrDefault(f => f.Visible);
                if (message != null) {
                    shown = Field<Label>(message, "lbContent").Text;
                    message.Close();
                    return;
                }
                FrmSimConnection sim = Application.OpenForms.OfType<FrmSimConnection>().FirstOrDefault(f => f.Visible);
                if (sim != null && !downloaded) {
                    downloaded = true;
                    if (simUrl != null)
                        sim.GetType().GetField("simUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sim, simUrl);
                    Field<ComboBox>(sim, "cbDocument").Text = id;
                    Field<Button>(sim, "btnDownload").PerformClick();
                } else if (sim != null) {
                    sim.Close();
                }
            };
            // Hooked only while the handler runs. The finally unhooks it even when the handler
            // throws, so later tests get no stale callback.
            Application.Idle += idle;
            try {
                Call(editor, handler);
            } finally {
                Application.Idle -= idle;
            }
            return shown;
        }

        [Fact]
        public void ADownloadedDocumentFillsTheNewCertificateAndSaves() {
            // Kept to compare the blank and reference numbers, which a download must leave alone.
            Certificate before = editor.currentCertificate;
            Assert.Null(Run("btnSim_Click", "0001"));
            Certificate cert = editor.currentCertificate;
            Assert.Equal("ООО \"Гомельстекло\"|Петров П.П.|Сидорова А.В.", cert.Sender + "|" + cert.DeclaratorFio + "|" + cert.Expert);
            Assert.Equal(before.BlankNo, cert.BlankNo);
            Assert.Equal(before.ReferenceNo, cert.ReferenceNo);
            // The goods are the editor's rows
            Assert.Equal("Стеклянные бутылки 0,5 л,Стеклянные банки 1 л", string.Join(",", editor.pages.SelectMany(p => p.msList)
                .Select(m => ((CertificateItem)m.bsCertificateItem.DataSource).Title)));

            // Saving runs through Run too, so any error box is caught; null means none appeared.
            Assert.Null(Run("btnSave_Click"));
            // The saved certificate is read in a new session, so it reflects the database.
            NHibernateSessionManager.Instance.CloseSession();
            Certificate stored = CertificateManager.Instance.findModelById(cert.Id);
            Assert.Equal(before.ReferenceNo + "|" + before.BlankNo + "|Беларусь, 246000, г. Гомель, ул. Советская, 1",
                stored.ReferenceNo + "|" + stored.BlankNo + "|" + stored.SenderAddress);
            // Each item joins its order, package count, package type, title, origin and count. The
            // two items come back numbered 1 and 2.
            Assert.Equal("1 20 ящиков Стеклянные бутылки 0,5 л П 4000 шт.,2 5 поддонов Стеклянные банки 1 л П 1200 шт.",
                string.Join(",", stored.Items.Select(i => string.Join(" ", i.ItemOrder, i.PackageCount, i.PackageType, i.Title, i.Origin, i.ItemCount))));
        }

        /// <summary>
        /// Two refusals: a document id the service does not know, and a download sent to another
        /// address. Each must show its own message.
        /// </summary>
        [Theory]
        [InlineData("9999", null, "Документ не найден в SIM.")]
        [InlineData("0001", "http://127.0.0.1:9/", "Сервис SIM не отвечает.")]
        public void ARefusedDownloadIsShownAndKeepsTheCertificate(string id, string simUrl, string message) {
            Certificate before = editor.currentCertificate;
            Assert.Equal(message, Run("btnSim_Click", id, simUrl));
            // Same instance and no titled items: a refused download keeps the editor's certificate
            // as it was.
            Assert.Same(before, editor.currentCertificate);
            Assert.DoesNotContain(before.Items, i => !string.IsNullOrEmpty(i.Title));
        }
    }
}
