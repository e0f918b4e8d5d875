/*
 * Lays a certificate's goods out as rows (MacroString controls) across fixed-height page forms
 * hosted in a scrollable panel, lets the user edit them, and saves the result according to a
 * numeric form mode kept in Tag. On Load the form raises its open event and InitPages builds a
 * Page1 followed by as many Page2 pages as the rows need. Pages call back into the public handlers
 * here to push overflowing rows or text down, pull text up into free space, change fonts, delete
 * goods or insert rows. Font changes, deletions, SIM downloads and Excel imports rebuild every
 * page from the certificate through ReloadDocument. Saving validates all pages, copies the
 * expertise list from the first page and then creates, updates or duplicates the certificate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using log4net;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.manager;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.Forms.controls;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms.messages;
using System.Diagnostics;

namespace JalvaTor.Brivaria_certificate.Forms.WysiwygEditor {
    public class FrmWysiwygEditor : Form {
        /// <summary>
        /// Logger used for the save timing and for SIM download errors.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(FrmWysiwygEditor));

        /// <summary>
        /// Used only by the duplicate branch of saving; every other operation goes through
        /// currentAction.
        /// </summary>
        public ICertificateManager currentManager;
        /// <summary>
        /// Never assigned in this class, yet InitPages dereferences it on Load, so it has to be set
        /// between construction and showing the form.
        /// </summary>
        public CertificateListAction currentAction;
        /// <summary>
        /// Current vertical scroll value, written by the scroll handlers and passed to each page's
        /// RelocatePage by ReindexPages so pages are placed relative to what is scrolled into view.
        /// </summary>
        private int pageOffset = 0;
        public Certificate currentCertificate;
        /// <summary>
        /// Pages in display order; pages[0] is the Page1 built first, and after ReindexPages each
        /// page's pageNr equals its index here.
        /// </summary>
        public List<Page> pages = new List<Page>();

        public delegate void WysiwygEditorOpenEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised from Load before any page is built.
        /// </summary>
        public event WysiwygEditorOpenEventHandler WysiwygEditorOpen;
        public delegate void WysiwygEditorCloseEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised from FormClosed, after the form has closed.
        /// </summary>
        public event WysiwygEditorCloseEventHandler WysiwygEditorClose;
        public delegate void CertificateChangedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised only after a save gets through every branch without an early return.
        /// </summary>
        public event CertificateChangedEventHandler CertificateChanged;

        private System.Resources.ResourceManager localRm;

        private System.ComponentModel.IContainer components = null;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnCancel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnSim;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btnExcel;
        private ScrollablePanel mainPanel;
        private ToolStripButton btnAddNewMacroString;

        /// <summary>
        /// Sets the thread culture before InitializeComponent, so the localized resources it
        /// applies use the configured culture.
        /// </summary>
        private FrmWysiwygEditor() {
            this.SetCultureInfo(Program.appSettings.Culture);
            InitializeComponent();
            this.localRm = new System.Resources.ResourceManager(typeof(FrmWysiwygEditor));
        }

        /// <summary>
        /// formMode is boxed into Tag as a uint, and the rest of the class unboxes it with
        /// (uint)this.Tag, so Tag must keep holding a uint. The save code treats 0 as new, 1 as
        /// edit, 2 as revise and 3 as duplicate.
        /// </summary>
        public FrmWysiwygEditor(uint formMode, Certificate certificate)
            : this() {
            this.Tag = formMode;
            this.currentManager = new CertificateManager();
            this.currentCertificate = certificate;
            InitFrom(formMode);
        }

        private void SetCultureInfo(string culture) {
            CultureInfo cinfo = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = cinfo;
            Thread.CurrentThread.CurrentUICulture = cinfo;
        }

        /// <summary>
        /// Adding rows is allowed for modes 0 to 2; SIM download and Excel import only for mode 0,
        /// a new certificate.
        /// </summary>
        private void InitFrom(uint formMode) {
            btnAddNewMacroString.Enabled = (formMode < 3);
            btnSim.Enabled = (formMode == 0);
            btnExcel.Enabled = (formMode == 0);
        }

        /// <summary>
        /// Builds the whole page set from scratch; ReloadDocument calls it again after
        /// DeleteAllPages, so it assumes pages is empty on entry.
        /// </summary>
        private void InitPages(uint formMode, Certificate certificate) {
            // A reload builds the pages again, so the handlers are taken off before they are added.
            mainPanel.ScrollMouseWheel -= mainPanel_ScrollMouseWheel;
            mainPanel.ScrollMouseWheel += mainPanel_ScrollMouseWheel;
            mainPanel.ScrollVertical -= mainPanel_ScrollVertical;
            mainPanel.ScrollVertical += mainPanel_ScrollVertical;
            mainPanel.ScrollHorizontal -= new ScrollEventHandler(OnScrollHorizontal);
            mainPanel.ScrollHorizontal += new ScrollEventHandler(OnScrollHorizontal);

            // Only the local variable is replaced by the GUI-ready certificate; currentCertificate
            // keeps its reference, and AddNewPage builds later pages with currentCertificate.
            certificate = currentAction.InitCertificateForGui(certificate);

            // TopLevel must be false for a Form to be added to another control's Controls
            // collection.
            Page1 page1 = new Page1(formMode, certificate, 0, this) {
                TopLevel = false
            };
            this.pages.Add(page1);
            this.mainPanel.Controls.Add(page1);
            // A failure while showing the first page is only written to the console and layout
            // continues.
            try {
                page1.Show();
            } catch (Exception e) {
                Console.WriteLine(e.StackTrace);
            }

            int pageNr = 0;
            // Each item goes to the first non-full page at or after the current one; pageNr never
            // moves back, so items keep their order. If page 0 reports full after three items, the
            // fourth lands on page 1, which AddNewPage creates.
            foreach (CertificateItem item in certificate.Items) {
                if (pageNr >= this.pages.Count) {
                    this.AddNewPage();
                }
                while (this.pages[pageNr].IsFull()) {
                    pageNr++;
                    if (pageNr >= this.pages.Count) {
                        this.AddNewPage();
                    }
                }
                // Only the first sub-item of each item is added here, so each item needs at least
                // one sub-item or the indexer throws.
                pages[pageNr].AddMacroString(item.SubItems[0]);
            }
            // With no items at all, the first page gets one empty row so there is always something
            // to type into.
            if (pages[0].msList.Count == 0) {
                pages[0].AddMacroString();
            }
        }

        /// <summary>
        /// При нажатии кнопки сохранения
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e) {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The model is handed to the action before validation so the create and update calls
            // below work on currentCertificate.
            currentAction.setModel(currentCertificate);
            // Form.Validate runs validation on the focused control, pushing a value still being
            // edited into its binding before the pages are checked.
            this.Validate();
            try {
                // A validation failure shows the message and aborts the whole save, including the
                // arm update and closing.
                ValidatePages();
            } catch (AppValidateException aplex) {
                ErrorMessage.ShowAndLog(aplex.Message, aplex);
                return;
            }

            // Fetched once: the duplicate branch passes it to the manager, and the settings update
            // further down changes and stores it.
            Arm currentArm = GlobalContextService.GetCurrentArm();
            //для всех кроме просмотра
            if ((uint)this.Tag == 0) {
                // NEW
                try {
                    // BeforeSave must run before createModel so the expertises edited on the first
                    // page are part of what is created.
                    BeforeSave();
                    currentAction.createModel();
                } catch (AppValidateException aplex) {
                    ErrorMessage.ShowAndLog(aplex.Message, aplex);
                    return;
                } catch (AppException appex) {
                    ErrorMessage.ShowAndLog(appex.Message, appex);
                    return;
                } catch (Exception ex) {
                    ErrorMessage.ShowAndLog("error_certificate_save_newcertificate", ex);
                    return;
                }
            } else if ((uint)this.Tag == 1) {
                // EDIT
                try {
                    BeforeSave();
                    currentAction.updateModel();
                } catch (AppValidateException aplex) {
                    ErrorMessage.ShowAndLog(aplex.Message, aplex);
                    return;
                } catch (AppException appex) {
                    ErrorMessage.ShowAndLog("error_certificate_save_certificate", appex);
                    return;
                } catch (Exception ex) {
                    ErrorMessage.ShowAndLog("error_certificate_save_certificate", ex);
                    return;
                }
            } else if ((uint)this.Tag == 2) {
                // REVISE
                try {
                    BeforeSave();
                    currentAction.updateModel();
                } catch (AppValidateException aplex) {
                    ErrorMessage.ShowAndLog(aplex.Message, aplex);
                    return;
                } catch (AppSyncException atsex) {
                    ErrorMessage.ShowAndLog(atsex.Message, atsex);
                    return;
                } catch (AppException appex) {
                    ErrorMessage.ShowAndLog(appex.Message, appex);
                    return;
                } catch (Exception ex) {
                    ErrorMessage.ShowAndLog("error_certificate_save_certificate", ex);
                    return;
                }
            } else if ((uint)this.Tag == 3) {
                // DUPLICATE
                try {
                    // Duplication bypasses BeforeSave and currentAction, so expertise edits on the
                    // first page are not copied into the certificate first.
                    currentManager.CreateDuplicateCertificate(currentCertificate, currentArm);
                } catch (AppValidateException aplex) {
                    ErrorMessage.ShowAndLog(aplex.Message, aplex);
                    return;
                } catch (AppException appex) {
                    ErrorMessage.ShowAndLog(appex.Message, appex);
                    return;
                } catch (Exception ex) {
                    ErrorMessage.ShowAndLog("error_certificate_save_newcertificate", ex);
                    return;
                }
            }

            // update current arm
            if ((uint)this.Tag != 1 && currentArm != null) {
                IArmManager mgr = ArmManager.Instance;
                // обновляем загруженные настройки
                mgr.LoadArmSettings(currentArm);
                // Records the saved model's blank number as the workplace's last used one; the
                // settings are loaded first so this single value is written over the stored
                // settings rather than a stale copy.
                currentArm.ArmSettings.SetInt("LastBlankNr", currentAction.getModel().BlankNo);
                mgr.SaveArmSettings(currentArm);
                // обновляем текущее рабочее место
                GlobalContextService.SetCurrentArm(currentArm);
            }

            // The form is closed before CertificateChanged is raised, and the elapsed time is
            // logged last; the early returns above skip all three. A Tag outside 0 to 3 saves
            // nothing but still reaches this point.
            this.Close();
            this.OnCertificateChanged();
            sw.Stop();
            log.Info(String.Format("Certificate save operation: {0}", sw.Elapsed));
        }

        /// <summary>
        /// Подготовка сертификата перед сохранением
        /// </summary>
        private void BeforeSave() {
            // сначала обработаем заголовок
            Page page = this.pages[0];
            // Exact type comparison, so a subclass of Page1 in the first slot would not supply
            // expertises.
            if (page.GetType() == typeof(Page1)) {
                IList<Expertise> expertiseList = page.GetExpertiseList();
                // The list is cleared and rebuilt from the page, so expertises removed on screen
                // disappear from the certificate.
                currentCertificate.Expertises.Clear();
                int position = 0;
                foreach (Expertise expertise in expertiseList) {
                    // Idx is the zero-based position in the page's list, so the saved order
                    // follows the screen order.
                    expertise.Idx = position;
                    expertise.Certificate = currentCertificate;
                    currentCertificate.Expertises.Add(expertise);
                    position++;
                }
            }
        }

        private void FrmWysiwygEditor_Resize(object sender, EventArgs e) {
            foreach (Form someChild in this.MdiChildren) {
                if (someChild.GetType().Equals(typeof(Page1))) {
                }
            }
        }

        private void ValidatePages() {
            bool valide = true;
            // Every page is validated even after one fails, so each page can show its own errors
            // before the single exception is thrown.
            foreach (Page page in pages) {
                if (!page.ValidatePage()) {
                    valide = false;
                }
            }
            if (!valide)
                throw new AppValidateException("Не все данные заполнены правильно");
        }

        private void ClosePages() {
            foreach (Form someChild in this.MdiChildren) {
                someChild.Close();
            }
        }

        private void FrmWysiwygEditor_FormClosing(object sender, FormClosingEventArgs e) {
        }

        /// <summary>
        /// Добавить новую страницу сертификата
        /// </summary>
        /// <returns></returns>
        internal Page2 AddNewPage() {
            // The new page's number is the current page count, which is also the index it gets in
            // pages, so no reindex is needed when appending.
            Page2 anotherChild = new Page2((uint)this.Tag, currentCertificate, pages.Count, this) {
                TopLevel = false
            };
            this.pages.Add(anotherChild);
            this.mainPanel.Controls.Add(anotherChild);
            anotherChild.Show();
            return anotherChild;
        }

        public Page GetNextPageByNr(int pageNr) {
            // Returns the page after pageNr, appending a new one when pageNr is the last. With two
            // pages and pageNr 1, Count - 1 is 1, which is less than 2, so page 2 is created.
            if (this.pages.Count - 1 < pageNr + 1 || this.pages[pageNr + 1] == null) {
                return this.AddNewPage();
            } else {
                return this.pages[pageNr + 1];
            }
        }

        public Page GetPageByNr(int pageNr) {
            try {
                // Any out-of-range number, negative included, gives null instead of an exception.
                return this.pages[pageNr];
            } catch (ArgumentOutOfRangeException) {
                return null;
            }
        }

        public void ActivateCurrentPage(int pageNr) {
            // Pages are children of mainPanel, so Contains is true through the parent chain;
            // ScrollToControl gives the scroll point for the page, which is applied to the display
            // rectangle before the page is scrolled into view.
            Page relocatePage = this.GetPageByNr(pageNr);
            if (relocatePage != null) {
                bool contains = this.Contains(relocatePage);
                if (contains) {
                    Point autoscrollPosition = this.ScrollToControl(relocatePage);
                    // The Y coordinate is negated before it is passed to SetDisplayRectLocation.
                    this.SetDisplayRectLocation(autoscrollPosition.X, -1 * autoscrollPosition.Y);
                    this.ScrollControlIntoView(relocatePage);
                }
            }
        }

        public void DeletePage(int pageNr) {
            Page page = this.GetPageByNr(pageNr);
            if (page == null) {
                return;
            }
            // Removing and disposing shifts later pages down one index, so ReindexPages restores
            // pageNr and positions.
            this.pages.Remove(page);
            page.Dispose();

            ReindexPages();
        }

        private void DeleteAllPages() {
            // Always takes the first page until none are left; no reindex is needed because the
            // list ends empty.
            while (this.pages.Count > 0) {
                Page page = this.pages[0];
                this.pages.Remove(page);
                page.Dispose();
            }
        }

        internal int GetPrevPageLocation(int pageNr) {
            // Y location of the page before pageNr, or 0 when there is none, as for the first
            // page.
            Page page = GetPageByNr(pageNr - 1);
            if (page != null)
                return page.Location.Y;
            return 0;
        }

        internal Page GetPrevPageByNr(int pageNr) {
            // Null only for the first page; a pageNr past the end throws from the indexer.
            if (pageNr == 0)
                return null;
            return pages[pageNr - 1];
        }

        private void FrmWysiwygEditor_Load(object sender, EventArgs e) {
            // The system clipboard is emptied each time the editor opens.
            Clipboard.Clear();
            // Listeners hear about the editor before InitPages runs, so no pages exist when the
            // open event fires.
            this.OnWysiwygEditorOpen();
            this.InitPages((uint)this.Tag, this.currentCertificate);
        }

        internal Page GetLastPage() {
            // Throws on an empty list; after InitPages there is always at least the first page.
            return pages[pages.Count - 1];
        }

        internal void AfterDeleteGood() {
            // Backwards, so that a deletion does not move the next page into the index just checked.
            for (int i = pages.Count - 1; i >= 0; i--) {
                if (!pages[i].GetType().Equals(typeof(Page1)) && pages[i].msList.Count == 0) {
                    // DeletePage looks pages up by pageNr, which is valid here because each
                    // deletion reindexes the remaining pages.
                    this.DeletePage(pages[i].pageNr);
                }
            }
            // Runs even when nothing was deleted, so every page is repositioned with the current
            // scroll offset.
            this.ReindexPages();
        }

        public void ReindexPages() {
            for (int i = 0; i < pages.Count; i++) {
                // pageNr is reset to the list position and the page is moved to match the current
                // scroll offset.
                pages[i].pageNr = i;
                pages[i].RelocatePage(pageOffset);
            }
        }

        /// <summary>
        /// Добавить строку сертификата
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNewMacroString_Click(object sender, EventArgs e) {
            // The new row goes to the first page that is not full; when every page is full nothing
            // is added and no page is created.
            foreach (Page p in this.pages) {
                if (!p.IsFull()) {
                    p.AddMacroString();
                    return;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }

        private void mainPanel_ScrollVertical(object sender, ScrollEventArgs e) {
            // Stores the scrollbar's new value as the offset used when pages are relocated.
            this.pageOffset = e.NewValue;
        }

        public void mainPanel_ScrollMouseWheel(object sender, MouseEventArgs e) {
            // A wheel scroll reports no value, so the panel's vertical position is read instead.
            this.pageOffset = mainPanel.AutoScrollVPos;
        }

        /// <summary>
        /// Перенести строку на следующую страницу
        /// </summary>
        /// <param name="page"></param>
        /// <param name="macroString"></param>
        public void TransferMacroStringOnNextPage(Page page, MacroString macroString) {
            // Creates a following page when this one is the last.
            Page nextPage = this.GetNextPageByNr(page.pageNr);
            // The page's resize handlers are detached while the row is removed from its list and
            // attached again afterwards.
            page.RemoveContentsResizedHandlerInString();
            page.msList.Remove(macroString);
            page.AddContentsResizedHandlerInString();
            // Only the bound CertificateItem moves; the next page builds its own row for it, and
            // the old MacroString is just dropped from this page's list.
            nextPage.InsertMacroString((CertificateItem)macroString.bsCertificateItem.DataSource);
            page.Refresh();
            nextPage.Refresh();
        }

        /// <summary>
        /// Перенести строку на предыдущую страницу
        /// </summary>
        /// <param name="page"></param>
        /// <param name="macroString"></param>
        public void TransferMacroStringOnPrevPage(Page page, MacroString macroString) {
            // Must not be called for the first page: GetPrevPageByNr returns null there and the
            // AddMacroString call would fail.
            Page prevPage = this.GetPrevPageByNr(page.pageNr);
            page.msList.Remove(macroString);
            prevPage.AddMacroString((CertificateItem)macroString.bsCertificateItem.DataSource);
            // A page left empty by the move is closed and deleted, which also reindexes the pages
            // after it.
            if (page.IsEmpty()) {
                page.Close();
                this.DeletePage(page.pageNr);
            } else {
                page.Refresh();
            }
            prevPage.Refresh();
        }

        /// <summary>
        /// Перенести строку на следующую страницу и объединить с нижней
        /// </summary>
        /// <param name="page"></param>
        /// <param name="macroString"></param>
        /// <returns></returns>
        public void MergeAndTransferMacroStringOnNextPage(Page page, MacroString macroString) {
            // A following sub-item means the good continues after this row, so its row may be
            // joined with the continuation at the top of the next page.
            CertificateItem nextSubItem = page.GetNextSubItem((CertificateItem)macroString.bsCertificateItem.DataSource);
            if (nextSubItem != null) {
                MacroString nextMacroString = page.GetNextMacroString(page.pageNr);
                // Merging happens only when the row found by GetNextMacroString belongs to the
                // same parent item; if a next sub-item exists but that row belongs to another
                // good, nothing is moved.
                if (nextMacroString != null && ((CertificateItem)nextMacroString.bsCertificateItem.DataSource).Parent.Equals(((CertificateItem)macroString.bsCertificateItem.DataSource).Parent)) {
                    // The two sub-items are combined by the action, and the merged item replaces
                    // the next page's row while this row leaves the current page.
                    CertificateItem currentItem = currentAction.MergeSubItems((CertificateItem)macroString.bsCertificateItem.DataSource, (CertificateItem)nextMacroString.bsCertificateItem.DataSource);
                    page.RemoveContentsResizedHandlerInString();
                    page.msList.Remove(macroString);
                    page.RenderedTable();
                    page.AddContentsResizedHandlerInString();
                    Page nextPage = this.GetNextPageByNr(page.pageNr);
                    nextPage.msList.Remove(nextMacroString);
                    nextPage.InsertMacroString(currentItem);
                    nextPage.Refresh();
                }
            } else {
                // With no following sub-item the row simply moves to the next page.
                this.TransferMacroStringOnNextPage(page, macroString);
            }
        }

        public void OnPageContentMaximize(object sender, EventArgs e) {
            // Handles a page that grew too tall: starting at the sending page and continuing
            // through every later one, overflowing rows or their excess text are pushed onto the
            // next page.
            int pageIndex = this.pages.IndexOf((Page)sender);
            if (pageIndex == -1) {
                return;
            }
            // pages.Count is read on every pass because transfers can append pages, and the newly
            // added pages are checked as well.
            while (pageIndex < this.pages.Count) {
                if (this.pages[pageIndex].IsOverflow()) {
                    // Row heights are summed until the total passes the table height. With a 1000
                    // px table and rows of 400, 400 and 300 px, the totals are 400, 800 and 1100,
                    // so row 2 is the first that overflows.
                    int currentHeight = 0;
                    int firstOverflowedMacroStringPosition = -1;
                    foreach (MacroString macroString in this.pages[pageIndex].msList) {
                        currentHeight += macroString.Height;
                        if (currentHeight > this.pages[pageIndex].table_height_px) {
                            firstOverflowedMacroStringPosition = this.pages[pageIndex].msList.IndexOf(macroString);
                            break;
                        }
                    }
                    if (firstOverflowedMacroStringPosition != -1) {
                        bool isTransfered = false;
                        // Walks from the last row down to the overflowing one so removals do not
                        // shift the indexes still to be visited. With rows 0 to 4 and row 2
                        // overflowing, row 4 is merge-transferred, row 3 is transferred, then row
                        // 2 is moved or split.
                        for (int i = this.pages[pageIndex].msList.Count; i > firstOverflowedMacroStringPosition; i--) {
                            // Rows after the first one moved go to the next page as they are; only
                            // the last row, moved first, tries to join the continuation of its
                            // good.
                            if (isTransfered && (i - 1) != firstOverflowedMacroStringPosition) {
                                this.TransferMacroStringOnNextPage(this.pages[pageIndex], this.pages[pageIndex].msList[i - 1]);
                            } else if ((i - 1) == firstOverflowedMacroStringPosition) {
                                MacroString currentMacroString = this.pages[pageIndex].msList[i - 1];
                                int 
                                    //свободное место на странице
                                    currentLocationHeight = this.pages[pageIndex].GetFreeSpaceForThisString(currentMacroString),
                                    //Вычисляем минимальную высоту строки
                                    minLocationHeight = MacroStringUtils.GetRichTextBoxHeightLines(
                                    currentMacroString, 
                                    MacroStringUtils.GetColumnNameMaximumHeightFont(currentMacroString), 
                                    1);
                                // When the space left cannot hold even a single line in the row's
                                // tallest column font, the whole row moves instead of being split.
                                if (currentLocationHeight <= minLocationHeight) {
                                    this.TransferMacroStringOnNextPage(this.pages[pageIndex], currentMacroString);
                                } else {
                                    // разбиваем на две
                                    foreach (Control control in currentMacroString.tlpMain.Controls) {
                                        if (control.Tag != null) {
                                            // Each tagged control gives up the text that does not
                                            // fit in the free height, and the page moves that text
                                            // onto the next page for the same item.
                                            string nextText = currentMacroString.GetTransferTextForMaximize((string)control.Tag, currentLocationHeight);
                                            this.pages[pageIndex].TransferOnNextPage(this.pages[pageIndex].pageNr, (string)control.Tag, nextText, (CertificateItem)currentMacroString.bsCertificateItem.DataSource);
                                        }
                                    }
                                }
                            } else if (isTransfered == false) {
                                // Merge-and-transfer is used for the bottom row because it may
                                // continue on the next page's first row.
                                this.MergeAndTransferMacroStringOnNextPage(this.pages[pageIndex], (this.pages[pageIndex].msList[i - 1]));
                                isTransfered = true;
                            }
                        }
                    }
                }
                pageIndex++;
            }
        }

        public void OnPageContentMinimize(object sender, AfterMacroStringSizeChangeEventArgs e) {
            // Handles a page that shrank: free space is filled from the following rows. Nothing is
            // done for the last page, which has nothing below it.
            int pageIndex = this.pages.IndexOf((Page)sender);
            if (pageIndex == -1 || pageIndex == this.pages.Count - 1) {
                return;
            }
            while (pageIndex < this.pages.Count) {
                // Every later page is checked too, so space freed on one page can pull content up
                // through the rest of the document.
                if (this.pages[pageIndex].IsFreeSpaceForTextOnPage(e.FieldName)) {
                    // Free height is the table height minus the used height; with a 900 px table
                    // and 750 px used, 150 px are free, enough when one line of the field needs 20
                    // px.
                    int page_height_free = this.pages[pageIndex].table_height_px - this.pages[pageIndex].GetWholeTableHeight();
                    if (page_height_free >= MacroStringUtils.GetRichTextBoxHeightLines(this.pages[pageIndex].msList[this.pages[pageIndex].msList.Count - 1], e.FieldName, 1)) {
                        // The row that would be pulled up into this page's free space.
                        MacroString nextMacroString = this.pages[pageIndex].GetNextMacroString(this.pages[pageIndex].pageNr);
                        if (nextMacroString != null) {
                            CertificateItem nx_sub = this.pages[pageIndex].GetNextSubItem((CertificateItem)this.pages[pageIndex].msList[this.pages[pageIndex].msList.Count - 1].bsCertificateItem.DataSource);
                            // When the last row's good continues, text for the changed field is
                            // taken from the next row up to the free height and appended to the
                            // last row.
                            if (nx_sub != null) {
                                string text = nextMacroString.GetTransferText(e.FieldName, page_height_free);
                                if (!string.IsNullOrEmpty(text))
                                    this.pages[pageIndex].msList[this.pages[pageIndex].msList.Count - 1].AddValueEnd(e.FieldName, text, 0);
                            } else if (nx_sub == null && page_height_free >= (new MacroString()).MinimumSize.Height) {
                                // The whole next row moves back if it fits; otherwise only the
                                // text that fits is split off into a new first sub-item for its
                                // good.
                                if (page_height_free >= nextMacroString.Height) {
                                    this.TransferMacroStringOnPrevPage(nextMacroString.owner, nextMacroString);
                                } else {
                                    // Collects field tag to text to bring up; Add throws if two
                                    // controls in a row share a tag.
                                    Hashtable ht = new Hashtable(6);
                                    bool ht_not_empty = false;
                                    foreach (Control c in nextMacroString.tlpMain.Controls) {
                                        // Exact type checks: plain TextBox fields move their whole
                                        // text, while RichTextBox fields are measured by line
                                        // below.
                                        if (c.GetType().Equals(typeof(TextBox)) && c.Tag != null && !string.IsNullOrEmpty((string)c.Tag)) {
                                            if (string.IsNullOrWhiteSpace(c.Text))
                                                continue;
                                            ht.Add(c.Tag, c.Text);
                                            c.Text = string.Empty;
                                            // The cleared text is pushed to the binding source so
                                            // the item loses the value that is moving up.
                                            c.DataBindings["Text"].WriteValue();
                                            ht_not_empty = true;
                                        }
                                        // An empty transfer text is stored but does not mark the
                                        // table as non-empty.
                                        if (c.GetType().Equals(typeof(RichTextBox)) && c.Tag != null && !string.IsNullOrEmpty((string)c.Tag)) {
                                            ht.Add(c.Tag, nextMacroString.GetTransferTextForMinimize((string)c.Tag, page_height_free));
                                            if (!string.IsNullOrEmpty((string)ht[c.Tag]))
                                                ht_not_empty = true;
                                        }
                                    }
                                    if (ht_not_empty) {
                                        // The action creates the new sub-item from the collected
                                        // texts and it is appended at the end of this page.
                                        this.pages[pageIndex].InsertMacroStringEnd(this.currentAction.AddFirstNewSubItemForGui(this.pages[pageIndex].pageNr, ht, (CertificateItem)nextMacroString.bsCertificateItem.DataSource));
                                    }
                                }
                            }
                        }
                    }
                }
                pageIndex++;
            }
        }

        /// <summary>
        /// Изменение размера шрифта
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPageFontChange(object sender, MacroStringFontChangeEventArgs e) {
            // A row without a field name leaves the certificate and layout unchanged.
            if (string.IsNullOrEmpty(e.FieldName)) {
                return;
            }
            switch (e.FieldName) {
                // Font sizes are stored per column group as strings; PackageCount and PackageType
                // share FSize6, and ItemCount, Netto and Brutto share FSize8. An unlisted field
                // changes nothing but still triggers the reload.
                case "ItemOrder":
                    currentCertificate.FSize4 = e.NewFontSize.ToString();
                    break;
                case "Title":
                    currentCertificate.FSize5 = e.NewFontSize.ToString();
                    break;
                case "PackageCount":
                case "PackageType":
                    currentCertificate.FSize6 = e.NewFontSize.ToString();
                    break;
                case "Origin":
                    currentCertificate.FSize7 = e.NewFontSize.ToString();
                    break;
                case "ItemCount":
                case "Netto":
                case "Brutto":
                    currentCertificate.FSize8 = e.NewFontSize.ToString();
                    break;
                case "Documents":
                    currentCertificate.FSize9 = e.NewFontSize.ToString();
                    break;
            }
            // All pages are rebuilt so the new size is applied everywhere and rows are laid out
            // again.
            this.ReloadDocument();
        }

        /// <summary>
        /// Удаление товара (в целом)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDeleteGood(object sender, DeleteMacroStringEventArgs e) {
            // Deletes the whole good, including every row of its parent item across pages.
            CertificateItem currentItem = (CertificateItem)e.CurrentMacroString.bsCertificateItem.DataSource;
            //пытаемся найти в одной из страниц данный товар
            IList<Page> findedPages = this.FindPagesForGood(currentItem);
            // When no page matches, the result is an empty list and nothing is deleted.
            if (findedPages == null || findedPages.Count == 0)
                return;
            //ищем и удаляем товар в найденной странице
            for (int i = 0; i < findedPages.Count; i++) {
                // Every matched page except the last one has its rows of this good removed; the
                // last entry deletes the good itself. The layout is then rebuilt from the
                // certificate.
                if (i == findedPages.Count - 1) {
                    //если последняя страница то находим и удаляем
                    findedPages[i].FindDeleteGood(currentItem);
                } else {
                    // иначе удаляем и все остальные строки
                    findedPages[i].FindDeleteMacroString(currentItem, true);
                }
            }
            //перераскладываем страницы
            this.ReloadDocument();
        }

        private IList<Page> FindPagesForGood(CertificateItem certificateItem) {
            // A page appears once for each of its rows belonging to the good, so a page holding
            // two such rows is listed twice. When nothing matches, the result is an empty list,
            // not null.
            IEnumerable<Page> pageList = from page in this.pages from mstring in page.msList where ((CertificateItem)mstring.bsCertificateItem.DataSource).Parent.Equals(certificateItem.Parent) select page;
            //если не нашли то возвращаем null
            if (pageList == null || pageList.Count() < 0)
                return null;
            //если нашли то возвращаем список страниц
            return pageList.ToList();
        }

        /// <summary>
        /// Перераспределить все страницы и строки по страницам
        /// </summary>
        private void ReloadDocument() {
            //схлапываем удаленный товар в строку
            this.currentAction.CollapseCertificateItem(this.currentCertificate);
            //удаляем старую форму
            this.DeleteAllPages();
            //создаём и добавляем новую форму
            this.InitPages((uint)this.Tag, this.currentCertificate);
        }

        /// <summary>
        /// Вставить строку с данными о товаре перед выбранной
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnInsertMacroStringOnPageBefore(object sender, InsertMacroStringBeforeEventArgs e) {
            // The sender page must own the clicked row; otherwise nothing happens.
            Page page = (Page)sender;
            int msIndex = page.msList.IndexOf(e.CurrentMacroString);
            if (msIndex < 0) {
                return;
            }
            // The new item is inserted before the first row of the same good, which may be on an
            // earlier page than the clicked row.
            MacroString macroString = this.GetFirstMacroStringByParentItem(((CertificateItem)e.CurrentMacroString.bsCertificateItem.DataSource).Parent);
            if (macroString == null) {
                return;
            }
            // A null from the action means no item was created and the layout is left unchanged.
            CertificateItem currentItem = this.currentAction.InsertNewItemForGui(this.currentCertificate, ((CertificateItem)macroString.bsCertificateItem.DataSource).Parent);
            if (currentItem == null) {
                return;
            }
            int insertMSIndex = macroString.owner.msList.IndexOf(macroString);
            if (insertMSIndex < 0) {
                return;
            }
            // The row is inserted on the page that holds the good's first row, at that row's
            // index.
            macroString.owner.InsertMacroString(currentItem, insertMSIndex);
        }

        private MacroString GetFirstMacroStringByParentItem(CertificateItem parentItem) {
            // Returns the first row, in page order, whose parent equals parentItem. Coming from
            // the insert handler, the clicked row on a listed page always matches.
            IEnumerable<MacroString> macroStringList = from page in this.pages from mstring in page.msList where ((CertificateItem)mstring.bsCertificateItem.DataSource).Parent.Equals(parentItem) select mstring;
            if (macroStringList == null || macroStringList.Count() < 0) {
                return null;
            }
            return macroStringList.ToArray()[0];
        }

        private MacroString GetPrevMacroString(Page currentPage, MacroString macroString) {
            // Looks for the row before the given one: first on the same page, then through the
            // certificate's previous item.
            MacroString prevMacroString = currentPage.GetPrevMacroString(macroString);
            if (prevMacroString == null) {
                CertificateItem prevItem = this.currentAction.GetPrevItem(this.currentCertificate, (CertificateItem)macroString.bsCertificateItem.DataSource);
                //если prev item not exists
                if (prevItem == null && this.pages[0].msList.Count > 0) {
                    return this.pages[0].msList[0];
                } else if (prevItem == null && this.pages[0].msList.Count == 0) {
                    return null;
                }
                // The first row whose parent is the previous item is the start of that good.
                IEnumerable<MacroString> macroStringList = from page in this.pages from mstring in page.msList where ((CertificateItem)mstring.bsCertificateItem.DataSource).Parent.Equals(prevItem) select mstring;
                if (macroStringList == null || macroStringList.Count() <= 0) {
                    return null;
                }
                return macroStringList.ToArray()[0];
            }
            return prevMacroString;
        }


        private void btnSim_Click(object sender, EventArgs e) {
            // Modal dialog; the downloaded-document handler is attached before showing it, and the
            // dialog is disposed once it closes.
            FrmSimConnection dForm = new FrmSimConnection();
            dForm.Owner = this;
            dForm.SimDownloadDocument += new FrmSimConnection.SimDownloadDocumentEventHandler(OnSimDownloadDocument);
            dForm.ShowDialog();
            dForm.Dispose();
        }

        private void OnSimDownloadDocument(object sender, SimDownloadDocumentEventArgs e) {
            try {
                // The SIM document becomes the certificate while keeping the current blank and
                // reference numbers. If preparation throws, the old certificate stays in place.
                this.currentCertificate = this.currentAction.SimDocumentPrepare(e.Document, currentCertificate.BlankNo, currentCertificate.ReferenceNo, Program.appSettings.AppType);
                this.ReloadDocument();
            } catch (AppException aex) {
                MessageBox.Show(aex.Message, "message_error", MessageBoxButtons.OK);
                log.Error("error_sim_document_download", aex);
            } catch (Exception ex) {
                MessageBox.Show("system_error", "message_error", MessageBoxButtons.OK);
                log.Error("error_sim_document_download", ex);
            }
        }

        private void btnExcel_Click(object sender, EventArgs e) {
            string FileName;
            // Only .xls and .xlsx files are offered; a cancelled dialog leaves the name empty and
            // the import is skipped.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XLS|*.xls|XLSX|*.xlsx";
            dlg.Title = "Выбирите Excel-файл";
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK) {
                FileName = dlg.FileName;
            } else {
                FileName = string.Empty;
            }


            if (string.IsNullOrEmpty(FileName)) {
                return;
            }

            try {
                // The imported certificate keeps the current blank and reference numbers and
                // replaces the one being edited.
                currentCertificate = this.currentAction.ImportCertificateFromExcel(FileName, currentCertificate.BlankNo, currentCertificate.ReferenceNo, Program.appSettings.AppType);
                this.ReloadDocument();
                // A non-empty import result is shown after the pages are rebuilt, so the user sees
                // the imported data alongside the message.
                if (!string.IsNullOrEmpty(currentCertificate.ExcelImportResult))
                    ErrorMessage.Show("message_error", currentCertificate.ExcelImportResult);
            } catch (AppException aex) {
                ErrorMessage.ShowAndLog(aex.Message, aex);
            } catch (Exception ex) {
                ErrorMessage.ShowAndLog("error_import_document", ex);
            }
        }

        public virtual void OnWysiwygEditorOpen() {
            // Virtual raisers, so a derived form can add behavior; each one checks for listeners
            // first.
            if (WysiwygEditorOpen != null) {
                WysiwygEditorOpen(this, new EventArgs());
            }
        }

        public virtual void OnWysiwygEditorClose() {
            if (WysiwygEditorClose != null) {
                WysiwygEditorClose(this, new EventArgs());
            }
        }

        private void FrmWysiwygEditor_FormClosed(object sender, FormClosedEventArgs e) {
            // The close event follows the form's own FormClosed.
            this.OnWysiwygEditorClose();
        }

        public virtual void OnCertificateChanged() {
            if (CertificateChanged != null) {
                CertificateChanged(this, new EventArgs());
            }
        }

        private void OnScrollHorizontal(object sender, ScrollEventArgs e) {

        }

        private void OnScrollVertical(object sender, ScrollEventArgs e) {

        }

        public void OnMainPanel_Focused(object sender, EventArgs e) {
            // Gives keyboard focus back to the panel that hosts the pages.
            this.mainPanel.Focus();
        }

        protected override void Dispose(bool disposing) {
            // Only designer components are disposed here; pages are child controls of mainPanel
            // and are disposed with the form's control tree in base.Dispose.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and panel from the form's resources. The mouse-wheel and vertical
        /// scroll handlers attached here are the same ones InitPages removes and re-adds, so each
        /// stays subscribed once.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmWysiwygEditor));
            this.tsMain = new ToolStrip();
            this.btnSave = new ToolStripButton();
            this.btnCancel = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.btnSim = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.btnExcel = new ToolStripButton();
            this.btnAddNewMacroString = new ToolStripButton();
            this.mainPanel = new ScrollablePanel();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new ToolStripItem[] {
                this.btnSave,
                this.btnCancel,
                this.toolStripSeparator1,
                this.btnSim,
                this.toolStripSeparator2,
                this.btnExcel,
                this.btnAddNewMacroString});
            resources.ApplyResources(this.tsMain, "tsMain");
            this.tsMain.Name = "tsMain";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Margin = new Padding(0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // btnSim
            // 
            resources.ApplyResources(this.btnSim, "btnSim");
            this.btnSim.Name = "btnSim";
            this.btnSim.Click += new EventHandler(this.btnSim_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // btnExcel
            // 
            resources.ApplyResources(this.btnExcel, "btnExcel");
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Click += new EventHandler(this.btnExcel_Click);
            // 
            // btnAddNewMacroString
            // 
            resources.ApplyResources(this.btnAddNewMacroString, "btnAddNewMacroString");
            this.btnAddNewMacroString.Name = "btnAddNewMacroString";
            this.btnAddNewMacroString.Click += new EventHandler(this.btnAddNewMacroString_Click);
            // 
            // mainPanel
            // 
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.AutoScrollHorizontalMaximum = 100;
            this.mainPanel.AutoScrollHorizontalMinimum = 0;
            this.mainPanel.AutoScrollHPos = 0;
            this.mainPanel.AutoScrollVerticalMaximum = 100;
            this.mainPanel.AutoScrollVerticalMinimum = 0;
            this.mainPanel.AutoScrollVPos = 0;
            this.mainPanel.EnableAutoScrollHorizontal = true;
            this.mainPanel.EnableAutoScrollVertical = true;
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.VisibleAutoScrollHorizontal = true;
            this.mainPanel.VisibleAutoScrollVertical = true;
            this.mainPanel.ScrollMouseWheel += new MouseEventHandler(this.mainPanel_ScrollMouseWheel);
            this.mainPanel.ScrollVertical += new ScrollEventHandler(this.mainPanel_ScrollVertical);
            // 
            // FrmWysiwygEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.tsMain);
            this.Name = "FrmWysiwygEditor";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.FrmWysiwygEditor_Load);
            this.FormClosed += new FormClosedEventHandler(this.FrmWysiwygEditor_FormClosed);
            this.FormClosing += new FormClosingEventHandler(this.FrmWysiwygEditor_FormClosing);
            this.Resize += new EventHandler(this.FrmWysiwygEditor_Resize);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
