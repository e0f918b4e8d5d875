using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Brivaria_certificate.util.npoi;
using JalvaTor.Framework.action;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.action
{
    /// <summary>
    /// The certificate being edited in FrmWysiwygEditor. Each good (an item of Certificate.Items)
    /// is shown as one or more rows, its sub-items: copies of the good that hold consecutive parts
    /// of its text and point back to it through Parent. The parts of a field are joined with a line
    /// break when the sub-items are collapsed into the good again.
    /// </summary>
    public class CertificateListAction : AbstractModelListAction<Certificate>
    {
        /// <summary>
        /// The row fields, by the names that the row controls carry in their Tag.
        /// </summary>
        private static readonly string[] fieldNames = { "ItemOrder", "PackageCount", "PackageType", "Title", "Origin", "ItemCount", "Documents" };

        public override Certificate getNewModel()
        {
            return new Certificate();
        }

        protected override IModelManager<Certificate> getModelManager()
        {
            return CertificateManager.Instance;
        }

        /// <summary>
        /// A certificate that belongs to no workstation yet (a new one, or one made by an import)
        /// gets the current workstation and today's dates. An unsaved certificate without a
        /// reference number (a new one or a duplicate) gets its numbers: the next reference number
        /// of the workstation's range, and the next blank number when ReferBlankNr is set
        /// (otherwise the blank number is typed on page 1). Then every good gets a single sub-item
        /// holding all its text. The same instance is returned.
        /// </summary>
        public Certificate InitCertificateForGui(Certificate certificate)
        {
            Arm arm = GlobalContextService.GetCurrentArm();
            if (certificate.Arm == null)
            {
                certificate.Arm = arm;
                certificate.Issued = certificate.Declaration = DateTime.Now;
            }
            if (certificate.Id == 0 && string.IsNullOrEmpty(certificate.ReferenceNo))
            {
                certificate.ReferenceNo = CertificateManager.Instance.GenerateReferenceNr(arm, Program.appSettings.AppType, ArmSettingsHelper.ReferenceNrStart, ArmSettingsHelper.ReferenceNrEnd);
                if (ArmSettingsHelper.ReferBlankNr)
                {
                    certificate.BlankNo = CertificateManager.Instance.GenerateBlankNr(arm);
                }
            }
            foreach (CertificateItem item in certificate.Items)
            {
                item.SubItems = new List<CertificateItem> { new CertificateItem(item, item) };
            }
            return certificate;
        }

        /// <summary>
        /// Writes the text of each good's sub-items back into the good, the parts of a field joined
        /// with line breaks and empty parts left out. A good whose rows have all been deleted has
        /// no sub-items left and is removed. Goods never split (no sub-items list) stay as they are.
        /// </summary>
        public void CollapseCertificateItem(Certificate certificate)
        {
            foreach (CertificateItem item in certificate.Items.ToList())
            {
                if (item.SubItems == null)
                {
                    continue;
                }
                if (item.SubItems.Count == 0)
                {
                    certificate.Items.Remove(item);
                    continue;
                }
                foreach (string field in fieldNames)
                {
                    SetField(item, field, JoinField(item.SubItems, field));
                }
            }
        }

        /// <summary>
        /// Merges the last row of a good on one page (cur) with its next row, the first on the
        /// following page: the new sub-item holds cur's text followed by next's and takes the place
        /// of both in the good's sub-items.
        /// </summary>
        public CertificateItem MergeSubItems(CertificateItem cur, CertificateItem next)
        {
            CertificateItem merged = new CertificateItem(cur, cur.Parent);
            List<CertificateItem> pair = new List<CertificateItem> { cur, next };
            foreach (string field in fieldNames)
            {
                SetField(merged, field, JoinField(pair, field));
            }
            IList<CertificateItem> subItems = cur.Parent.SubItems;
            subItems[subItems.IndexOf(cur)] = merged;
            subItems.Remove(next);
            return merged;
        }

        /// <summary>
        /// The text that the first row of the next page (nextSubItem) gave up, keyed by field name,
        /// becomes a new sub-item of the same good, placed before that row's sub-item: it ends the
        /// page pageNr.
        /// </summary>
        public CertificateItem AddFirstNewSubItemForGui(int pageNr, Hashtable fieldTexts, CertificateItem nextSubItem)
        {
            CertificateItem parent = nextSubItem.Parent;
            CertificateItem subItem = new CertificateItem() { Parent = parent };
            foreach (string field in fieldTexts.Keys)
            {
                SetField(subItem, field, (string)fieldTexts[field]);
            }
            parent.SubItems.Insert(parent.SubItems.IndexOf(nextSubItem), subItem);
            return subItem;
        }

        /// <summary>
        /// Inserts a new empty good before parentItem and returns its only sub-item, or null when
        /// parentItem is not a good of the certificate.
        /// </summary>
        public CertificateItem InsertNewItemForGui(Certificate certificate, CertificateItem parentItem)
        {
            int index = certificate.Items.IndexOf(parentItem);
            if (index < 0)
            {
                return null;
            }
            CertificateItem item = new CertificateItem() { Certificate = certificate };
            CertificateItem subItem = new CertificateItem(item, item);
            item.SubItems = new List<CertificateItem> { subItem };
            certificate.Items.Insert(index, item);
            return subItem;
        }

        /// <summary>
        /// The good before the good of the given row, or null for the first good.
        /// </summary>
        public CertificateItem GetPrevItem(Certificate certificate, CertificateItem subItem)
        {
            int index = certificate.Items.IndexOf(subItem.Parent);
            return index > 0 ? certificate.Items[index - 1] : null;
        }

        /// <summary>
        /// Saves the edited certificate as a new one, as "finished": a replacement (ReplacementFor
        /// set, see CertificateManager.GetReplaceByCertificate) keeps its status and is saved
        /// through CreateReplaceBy, which sends it with its original to the central office first.
        /// </summary>
        public new void createModel()
        {
            PrepareForSave(model);
            if (!string.IsNullOrEmpty(model.ReplacementFor))
            {
                model = CertificateManager.Instance.CreateReplaceBy(model, GlobalContextService.GetCurrentArm());
            }
            else
            {
                model.Status = (int)CertificateStatus.finished;
                base.createModel();
            }
            CertificateManager.Instance.FillSearchCertificate(new List<Certificate> { model });
        }

        /// <summary>
        /// Saves the changes of the edited certificate. An issued certificate has already been sent
        /// to the central office, so the revision is sent again first; when that fails,
        /// AppSyncException is thrown and nothing is saved.
        /// </summary>
        public new void updateModel()
        {
            PrepareForSave(model);
            bool sent = model.Status == (int)CertificateStatus.issued;
            if (sent)
            {
                new SynchronizationManager(GlobalContextService.GetCurrentArm()).DoSyncCertificate(new List<Certificate> { model });
            }
            base.updateModel();
            if (sent)
            {
                // The manager marks every update as unsynced, so the row is marked as sent again.
                model = CertificateManager.Instance.UpdateSyncCertificate(model);
            }
            CertificateManager.Instance.FillSearchCertificate(new List<Certificate> { model });
        }

        /// <summary>
        /// Turns a document downloaded from SIM, the XML of one certificate ("row" element, as the
        /// certificate is exchanged with the central office), into a new certificate that keeps the
        /// blank and reference numbers of the one being edited. A document that cannot be read
        /// throws AppException.
        /// </summary>
        public Certificate SimDocumentPrepare(string document, int blankNo, string referenceNo, string appType)
        {
            Certificate certificate;
            try
            {
                certificate = (Certificate)new XmlSerializer(typeof(Certificate)).Deserialize(new StringReader(document));
            }
            catch (InvalidOperationException ex)
            {
                throw new AppException("error_sim_document_read", ex);
            }
            certificate.BlankNo = blankNo;
            certificate.ReferenceNo = referenceNo;
            return certificate;
        }

        /// <summary>
        /// Reads the goods from the first sheet of an .xls or .xlsx file into a new certificate that
        /// keeps the given blank and reference numbers. The first row holds the column titles; each
        /// further row is one good with the columns: number, package count, package type, title,
        /// criterion, quantity, documents. Empty rows are skipped. A row without a title is left
        /// out, and a cell that cannot be read is left empty; both are noted in ExcelImportResult.
        /// </summary>
        public Certificate ImportCertificateFromExcel(string fileName, int blankNo, string referenceNo, string appType)
        {
            FileInfo file = new FileInfo(fileName);
            AbstractReader reader = file.Extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase) ? (AbstractReader)new XlsxReader(file) : new XlsReader(file);
            IList<string[]> rows = reader.ReadRows(fieldNames.Length);
            Certificate certificate = new Certificate() { BlankNo = blankNo, ReferenceNo = referenceNo };
            StringBuilder notes = new StringBuilder();
            for (int r = 1; r < rows.Count; r++)
            {
                string[] values = rows[r];
                if (values.All(v => v == ""))
                {
                    continue;
                }
                for (int c = 0; c < values.Length; c++)
                {
                    if (values[c] == null)
                    {
                        notes.AppendLine(string.Format("Строка {0}, столбец {1}: значение не прочитано", r + 1, c + 1));
                    }
                }
                if (string.IsNullOrEmpty(values[3]))
                {
                    notes.AppendLine(string.Format("Строка {0}: нет наименования товара, строка не загружена", r + 1));
                    continue;
                }
                CertificateItem item = new CertificateItem(values[0], values[1], values[2], values[3], values[4], values[5], values[6]) { Certificate = certificate };
                certificate.Items.Add(item);
            }
            certificate.ExcelImportResult = notes.ToString();
            return certificate;
        }

        /// <summary>
        /// The goods get their text back from the rows and are numbered in their order.
        /// </summary>
        private void PrepareForSave(Certificate certificate)
        {
            CollapseCertificateItem(certificate);
            for (int i = 0; i < certificate.Items.Count; i++)
            {
                certificate.Items[i].Idx = i;
            }
        }

        private static string JoinField(IEnumerable<CertificateItem> parts, string field)
        {
            return string.Join("\n", parts.Select(p => GetField(p, field)).Where(t => !string.IsNullOrEmpty(t)));
        }

        private static string GetField(CertificateItem item, string field)
        {
            return (string)typeof(CertificateItem).GetProperty(field).GetValue(item, null);
        }

        private static void SetField(CertificateItem item, string field, string value)
        {
            typeof(CertificateItem).GetProperty(field).SetValue(item, value, null);
        }
    }
}
