/*
 * Runs a startup check sequence once the form is shown. It prints the app settings, finds the
 * Firebird server through the registry, starts its process if needed, and reads the database alias
 * from aliases.conf. It then registers NHibernate mappings and builds the session factory, matches
 * the Data\i.cod file against the stored Arm record (creating one if absent), and checks whether
 * that arm has users. Each step writes colored lines to rtbInfo and advances progressBar. The
 * print helpers set severity flags, and EndCheckAppication reads those flags to decide what the
 * button does. With no flags set, the form continues on its own and opens FrmLogin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using JalvaTor.Framework.manager;
using System.Management;
using System.Diagnostics;
using JalvaTor.Framework.model;
using Microsoft.Win32;
using static JalvaTor.Framework.util.xml.PojoClasses;
using JalvaTor.Brivaria_certificate.util.xml;
using JalvaTor.Framework.security;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using JalvaTor.Framework.exception;
using NHibernate.Mapping.Attributes;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.Forms.events;
using log4net;

namespace JalvaTor.Brivaria_certificate.Forms
{
    /// <summary>
    /// Form for initial configuration.
    /// </summary>
    public partial class FrmStarter : Form
    {
        /// <summary>
        /// Read once when the type is initialized, from the "TTSRFdb" connection string entry.
        /// AddHibernateClass hands it to NHibernate. If the entry is absent, the indexer yields
        /// null and reading ConnectionString throws during type initialization.
        /// </summary>
        private static readonly string connectionString =
        ConfigurationManager.ConnectionStrings["TTSRFdb"].ConnectionString;

        private readonly new ResourceManager localRm;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrmStarter()
        {
            InitializeComponent();
            // Built from the FrmStarter resource set, so every label and message key printed
            // during the checks is looked up in the same resources the designer uses.
            this.localRm = new ResourceManager(typeof(FrmStarter));
        }

        /// <summary>
        /// A hard coded instance of log, <c>Log</c>.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(
            typeof(FrmStarter));

        /// <summary>
        /// Called when selected arm
        /// </summary>
        public event SetCurrentArmEventHandler SetCurrentArm;

        /// <summary>
        /// Fire an event with the selected arm.
        /// </summary>
        /// <param name="arm">The selected arm.</param>
        public virtual void OnSetCurrentArm(Arm arm)
        {
            // The event is raised only when some handler has subscribed; with no subscribers the
            // call does nothing.
            if (SetCurrentArm != null)
                this.SetCurrentArm(this, new ChooseEventArgs<Arm>(arm));
        }

        /// <summary>
        /// Delegetate to bind events and its handlers.
        /// </summary>
        /// <param name="sender">The objecte of form.</param>
        /// <param name="e">The arguments of choosed object.</param>
        public delegate void SetCurrentArmEventHandler(Object sender, ChooseEventArgs<Arm> e);

        /// <summary>
        /// Filled by CheckFirebird from the matching aliases.conf line. If it stays empty,
        /// CheckFirebird reports a critical error.
        /// </summary>
        private string alias = string.Empty;
        /// <summary>
        /// Set by CheckUsersByArm and passed to FrmLogin when continuing.
        /// </summary>
        private Boolean isHaveUsers;

        private void FrmStarter_Shown(object sender, EventArgs e)
        {
            // The checks call Application.DoEvents, which processes user input mid-run, so the
            // button stays disabled until CheckAppication returns to block an early click.
            btnContinue.Enabled = false;
            CheckAppication();
            btnContinue.Enabled = true;
        }

        /// <summary>
        /// Set by CheckIcod, either from the stored record or as a newly created one.
        /// CheckUsersByArm and btnContinue_Click read it afterwards.
        /// </summary>
        private Arm arm;

        private void btnContinue_Click(object sender, EventArgs e)
        {
            // The starter form is hidden rather than closed. ShowDialog below blocks until the
            // login form closes.
            this.Visible = false;

            // Uses the singleton instance, unlike CheckIcod, which creates its own ArmManager.
            IArmManager armManager = ArmManager.Instance;
            armManager.LoadArmSettings(arm);

            this.OnSetCurrentArm(arm);

            FrmLogin frmLogin = new FrmLogin(this.isHaveUsers);
            frmLogin.ShowDialog();
        }

        /// <summary>
        /// Attached to the button only when EndCheckAppication finds a critical error, so the
        /// button then ends the application.
        /// </summary>
        private void btnContinue_Click_Close(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void PrintInfo(String value)
        {
            // Font and color are set on the current selection first, so the text that replaces the
            // selection takes these attributes. The other print helpers follow the same pattern
            // with different colors.
            Font f = new System.Drawing.Font("Microsoft Sans Serif",
                10, System.Drawing.FontStyle.Regular);
            rtbInfo.SelectionFont = f;
            rtbInfo.SelectionColor = System.Drawing.Color.Black;
            rtbInfo.SelectedText = value;
        }

        /// <summary>
        /// Severity flags set by the print helpers. EndCheckAppication tests them in the order
        /// critical, error, warning, so the highest one set decides the outcome.
        /// </summary>
        private Boolean isHaveWarning, isHaveError, isHaveCriticalError;

        private void PrintWarning(String value)
        {
            Font f = new System.Drawing.Font("Microsoft Sans Serif",
                10, System.Drawing.FontStyle.Regular);
            rtbInfo.SelectionFont = f;
            rtbInfo.SelectionColor = System.Drawing.Color.Blue;
            rtbInfo.SelectedText = value;
            // Any blue warning line turns the final outcome into at least a warning, unless a
            // higher flag is set.
            isHaveWarning = true;
        }

        private void PrintError(String value)
        {
            Font f = new System.Drawing.Font("Microsoft Sans Serif",
                10, System.Drawing.FontStyle.Regular);
            rtbInfo.SelectionFont = f;
            rtbInfo.SelectionColor = System.Drawing.Color.Orange;
            rtbInfo.SelectedText = value;
            isHaveError = true;
        }

        private void PrintCriticalError(String value)
        {
            Font f = new System.Drawing.Font("Microsoft Sans Serif",
                10, System.Drawing.FontStyle.Regular);
            rtbInfo.SelectionFont = f;
            rtbInfo.SelectionColor = System.Drawing.Color.Red;
            rtbInfo.SelectedText = value;
            // Any red line, even a blank one, makes the final outcome critical and turns the
            // button into Close.
            isHaveCriticalError = true;
        }

        /// <summary>
        /// Used after an exception, which is shown in a message box instead of the log, so the
        /// critical flag is set directly before finishing.
        /// </summary>
        private void InterruptChecking()
        {
            isHaveCriticalError = true;
            EndCheckAppication();
        }

        /// <summary>
        /// Prints the application type, culture and version, and takes four progress steps.
        /// </summary>
        private void CheckAppConfig()
        {
            lbInfo.Text = localRm.GetString("label_check_app_config");
            // Pumps messages so the new label text is painted before the log lines appear.
            Application.DoEvents();
            PrintInfo(localRm.GetString("label_app_config_progType")
                + " " + Program.appSettings.AppType + Environment.NewLine);
            progressBar.PerformStep();
            Application.DoEvents();
            PrintInfo(localRm.GetString("label_app_config_lang")
                + " " + Program.appSettings.Culture + Environment.NewLine);
            progressBar.PerformStep();
            Application.DoEvents();
            PrintInfo(localRm.GetString("label_app_version")
                + " " + Program.GetArmVersion() + Environment.NewLine);
            progressBar.PerformStep();
            Application.DoEvents();
            rtbInfo.AppendText(Environment.NewLine);
            progressBar.PerformStep();
            Application.DoEvents();
        }


        /// <summary>
        /// return true if found, else false
        /// </summary>
        private bool CheckFirebird()
        {
            lbInfo.Text = localRm.GetString("label_check_app_firebird");
            progressBar.PerformStep();
            Application.DoEvents();
            RegistryKey key = null;
            try
            {
                // An exception here is only logged; key stays null and is handled just like a
                // missing subkey.
                key = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Firebird Project\Firebird Server\Instances");
            }
            catch (Exception e)
            {
                log.Error("label_app_firebird_notfound", e);
            }
            if (key == null)
            {
                this.PrintCriticalError(
                    localRm.GetString("label_app_firebird_notfound")
                    + Environment.NewLine);
                Application.DoEvents();
                return false;
            }
            // DefaultInstance is used as a directory prefix with no separator added, so it must
            // end with a backslash. For example, C:\Firebird\ yields C:\Firebird\bin\fbserver.exe.
            string firebird_path = (string)key.GetValue("DefaultInstance");
            key.Close();
            if (String.IsNullOrEmpty(firebird_path))
            {
                this.PrintCriticalError(
                    localRm.GetString("label_app_firebird_notfound")
                    + Environment.NewLine);
                Application.DoEvents();
                return false;
            }
            this.PrintInfo(localRm.GetString("label_app_firebird_path_found")
                + " " + firebird_path + Environment.NewLine);

            GlobalContextService.SetDBMSExePath(firebird_path + @"bin\fbserver.exe"); //bacause bitness
            // On failure, CheckStartFbProcess has already printed its own critical error.
            bool isStarted = CheckStartFbProcess(firebird_path);
            if (!isStarted)
                return false;

            FileInfo aliasFile = new FileInfo(firebird_path +
                                              @"/" +
                                              "aliases.conf");
            if (!aliasFile.Exists)
            {
                this.PrintCriticalError(
                    localRm.GetString("label_app_firebird_aliascfg_notfound")
                    + Environment.NewLine);
                Application.DoEvents();
                return false;
            }
            progressBar.PerformStep();
            StreamReader sr = new StreamReader(aliasFile.FullName, Encoding.Default);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Prefix match on the application type name followed by "db". With type X, a line
                // like "Xdb = D:\data\x.fdb" matches. The break means the first matching line
                // wins.
                if (line.StartsWith(Program.appSettings.AppType.ToString() + "db"))
                {
                    // Split on every '=', so index 1 is the text between the first and any second
                    // '='. A line with no '=' gives length 1 and is rejected.
                    string[] aliasArray = line.Split('=');
                    if (aliasArray.Length < 2)
                    {
                        sr.Close();
                        this.PrintCriticalError(
                            localRm.GetString("label_app_firebird_aliascfg_notfound")
                            + Environment.NewLine);
                        Application.DoEvents();
                        return false;
                    }
                    // Stored and printed untrimmed, while the global context receives the trimmed
                    // value.
                    this.alias = aliasArray[1];
                    this.PrintInfo(localRm.GetString("label_app_firebird_alias_found")
                        + " " + this.alias + Environment.NewLine);
                    GlobalContextService.SetAliasLdb(this.alias.Trim());
                    Application.DoEvents();
                    break;
                }
            }
            sr.Close();
            // Reached with an empty alias when no line matched, or when the text after '=' was
            // empty, for example "Xdb =".
            if (String.IsNullOrEmpty(alias))
            {
                this.PrintCriticalError(
                            localRm.GetString("label_app_firebird_aliascfg_notfound")
                            + Environment.NewLine);
                return false;
            }
            // The NHibernate configuration is built only after the Firebird install, process and
            // alias have all been confirmed.
            this.AddHibernateClass();
            return true;
        }

        #region Hibernate part

        /// <summary>
        /// Serializes each model's mapping attributes to an hbm XML stream and adds it to the
        /// shared configuration. It then sets the connection string, initializes the session
        /// factory and publishes the manager globally. All mappings and the connection string are
        /// added before InitSessionFactory is called.
        /// </summary>
        private void AddHibernateClass()
        {
            NHibernateSessionManager nHibernateSessionManager = NHibernateSessionManager.Instance;
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Certificate)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(CertificateItem)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(CertificateSearch)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Contragent)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Ecod)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Fcod)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Goods)));
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(Expertise)));

            //for dto export
            nHibernateSessionManager.cfg.AddInputStream(NHibernate.Mapping.Attributes.
                HbmSerializer.Default.Serialize(typeof(JalvaTor.Brivaria_certificate.models.CertificateDTO)));
            nHibernateSessionManager.cfg.SetProperty("connection.connection_string", connectionString);

            nHibernateSessionManager.InitSessionFactory();
            GlobalContextService.SetNHibernateSessionManager(nHibernateSessionManager);
        }

        #endregion

        /// <summary>
        /// Looks for a running process named exactly "fbserver", a case-sensitive match without the
        /// extension. If none is found, it launches bin\fbserver.exe with the "-a" argument.
        /// Returns true both when the server was already running and when it was just started.
        /// </summary>
        private bool CheckStartFbProcess(string firebird_path)
        {
            bool isFbProcessRuns = false;
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName.Equals("fbserver"))
                {
                    isFbProcessRuns = true;
                    break;
                }
            }
            if (!isFbProcessRuns)
            {
                FileInfo fbAddStartFile = new FileInfo(firebird_path
                                               + @"bin\fbserver.exe");
                if (!fbAddStartFile.Exists)
                {
                    this.PrintCriticalError(
                        localRm.GetString("label_app_firebird_exe_notfound")
                        + Environment.NewLine);
                    return false;
                }
                // Process.Start returns without waiting for the server to become ready, so later
                // steps run right after launch.
                try
                {
                    //generate instruction for start
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = fbAddStartFile.FullName,
                        Arguments = "-a"
                    });
                }
                catch (Exception)
                {
                    this.PrintCriticalError(
                        localRm.GetString("label_app_firebird_cant_startprocess")
                        + Environment.NewLine);
                    return false;
                }
                this.PrintInfo(localRm.GetString("label_app_firebird_processstarted")
                    + Environment.NewLine);
            }
            else
            {
                this.PrintInfo(localRm.GetString("label_app_firebird_process_alreadyrunning")
                    + Environment.NewLine);
            }
            return true;
        }

        /// <summary>
        /// Loads Data\i.cod next to the executable and prints its fields. It then reconciles the
        /// file with the stored Arm: a mismatch ends the checks, a missing arm is created, and the
        /// icod is then registered against the arm.
        /// </summary>
        private bool CheckIcod()
        {
            lbInfo.Text = localRm.GetString("label_check_app_icod");
            progressBar.PerformStep();
            Application.DoEvents();
            FileInfo file = new FileInfo(Path.GetDirectoryName(Application.ExecutablePath)
                            + @"\Data\i.cod");
            if (!file.Exists)
            {
                this.PrintCriticalError(
                    localRm.GetString("label_app_icod_notexist_indatadir")
                    + Environment.NewLine);
                Application.DoEvents();
                return false;
            }
            progressBar.PerformStep();
            this.PrintInfo(localRm.GetString("label_app_icod_found_indatadir")
                + Environment.NewLine);
            Application.DoEvents();
            this.PrintInfo(localRm.GetString("label_app_icod_info")
                + Environment.NewLine);
            Application.DoEvents();

            // XmlParser is initialized before the icod file is parsed by LoadIcodFromDisk.
            XmlParser.Init();
            IStarterManager manager = new StarterManager();
            IcodInfo icodInfo = manager.LoadIcodFromDisk(file.FullName);
            // The certificate type must equal "Resolution TTC" exactly. A null sertType would
            // throw here, and CheckAppication catches that as a general exception.
            if (!icodInfo.sertType.Equals("Resolution TTC"))
            {
                this.PrintCriticalError(
                    localRm.GetString("label_app_icod_certtype_wrong")
                    + Environment.NewLine);
                Application.DoEvents();
                return false;
            }
            this.PrintInfo("\t" + localRm.GetString("label_app_icod_belmevelNr")
                + " " + icodInfo.belmevelNr + Environment.NewLine);
            Application.DoEvents();
            this.PrintInfo("\t" + localRm.GetString("label_app_icod_belmevelName")
                + " " + icodInfo.belmevelName + Environment.NewLine);
            Application.DoEvents();
            this.PrintInfo("\t" + localRm.GetString("label_app_icod_armNr")
                + " " + icodInfo.armNr + Environment.NewLine);
            Application.DoEvents();
            this.PrintInfo("\t" + localRm.GetString("label_app_icod_keyExpiration")
                + " " + icodInfo.keyExpiration.ToString("dd.MM.yyyy")
                + Environment.NewLine);
            Application.DoEvents();

            // A null result is treated as no arm stored yet, and a new arm is created from the
            // icod data below.
            IArmManager armManager = new ArmManager();
            this.arm = armManager.GetArm();
            bool isErrorExist = false;

            if (this.arm != null)
            {
                // Mismatches are printed as warnings, but any mismatch also ends the step with a
                // critical error, so continuing is impossible.
                if (icodInfo.belmevelNr != this.arm.Belmevel.Idx)
                {
                    isErrorExist = true;
                    this.PrintWarning(
                        localRm.GetString("label_app_armicod_belmevelNr_notequals")
                        + Environment.NewLine);
                    Application.DoEvents();
                }
                if (icodInfo.armNr != this.arm.Idx)
                {
                    isErrorExist = true;
                    this.PrintWarning(
                        localRm.GetString("label_app_armicod_armNr_notequals")
                        + Environment.NewLine);
                    Application.DoEvents();
                }
                if(isErrorExist)
                {
                    // Prints only a blank line; its purpose is to set the critical flag.
                    this.PrintCriticalError("" + Environment.NewLine);
                    return false;
                }
            }
            progressBar.PerformStep();
            if (this.arm == null)
            {
                this.arm = manager.AddNewArm(icodInfo, Program.GetArmVersion());
                this.PrintInfo(
                    localRm.GetString("label_app_armicod_newarm_added")
                    + Environment.NewLine);
                Application.DoEvents();
            }
            if (this.arm != null)
            {
                // When AddNewIcod returns a record, its Arm replaces the field. Otherwise the
                // existing arm is kept, and its Version is updated only on this in-memory object.
                ArmIcod armIcod2 = manager.AddNewIcod(icodInfo, file.FullName);
                if (armIcod2 != null)
                {
                    arm = armIcod2.Arm;
                }
                this.arm.Version = Program.GetArmVersion();
                this.PrintInfo(
                    localRm.GetString("label_app_armicod_newicod_added")
                    + Environment.NewLine);
                Application.DoEvents();
            }

            rtbInfo.AppendText(Environment.NewLine);
            progressBar.PerformStep();
            return true;
        }


        /// <summary>
        /// isHaveUsers becomes true only for a non-null list with at least one entry. The three
        /// extra steps advance the bar without doing any work.
        /// </summary>
        private void CheckUsersByArm()
        {
            lbInfo.Text = localRm.GetString("label_check_app_users");
            progressBar.PerformStep();
            Application.DoEvents();
            IUserProfileManager userProfileManager = new UserProfileManager();
            IList<UserProfile> userList = userProfileManager.GetUserListByArm(this.arm);

            this.isHaveUsers = userList != null && userList.Count > 0;

            progressBar.PerformStep();
            progressBar.PerformStep();
            progressBar.PerformStep();
        }

        private void CheckAppication()
        {
            // A maximum of 500 with a step of 25 allows 20 steps. The full success path performs
            // 18 (4 config, 2 Firebird, 4 icod, 4 users, 4 final), reaching 450.
            progressBar.Value = 0;
            progressBar.Minimum = 0;
            progressBar.Maximum = 500;
            progressBar.Step = 25;
            if (progressBar.Value == progressBar.Maximum)
                progressBar.Value = progressBar.Minimum;

            this.CheckAppConfig();

            try
            {
                // On a false result the critical flag is already set by CheckFirebird's own
                // message, so ending the checks is enough.
                bool isFounded = this.CheckFirebird();
                if (!isFounded)
                {
                    EndCheckAppication();
                    return;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the Firebird or NHibernate setup are shown in a message box, and
                // the checks stop with a critical outcome.
                ErrorMessage.ShowAndLog("error_check_localdatabase", e);
                this.InterruptChecking();
                return;
            }

            try
            {
                // Runs only after Firebird and the session factory are set up; its result also
                // sets this.arm for the user check.
                bool result = this.CheckIcod();
                if (!result)
                {
                    this.EndCheckAppication();
                    return;
                }
            }
            catch (AppException e)
            {
                ErrorMessage.ShowAndLog("error_check_icod", e);
                this.InterruptChecking();
                return;
            }
            catch (Exception e)
            {
                ErrorMessage.ShowAndLog("error_check_icod", e);
                this.InterruptChecking();
                return;
            }

            try
            {
                this.CheckUsersByArm();
            }
            catch (AppException e)
            {
                ErrorMessage.ShowAndLog("error_check_usersbyarm", e);
                this.InterruptChecking();
                return;
            }
            catch (Exception e)
            {
                ErrorMessage.ShowAndLog("error_check_usersbyarm", e);
                this.InterruptChecking();
                return;
            }
            // When no flag is set, EndCheckAppication opens the login dialog modally, so Select
            // runs only after that dialog closes.
            progressBar.PerformStep();
            progressBar.PerformStep();
            progressBar.PerformStep();
            progressBar.PerformStep();
            lbInfo.Text = localRm.GetString("label_check_app_completed");
            this.EndCheckAppication();
            btnContinue.Select();
        }

        /// <summary>
        /// Decides the outcome by the highest flag set. On a critical error, the button becomes
        /// Close and exits the app. On an error or warning, the log is shown and the button waits
        /// for the user to continue. With no flags, the form continues immediately without user
        /// input. The handler is added with +=, so each call attaches one more handler to the
        /// button.
        /// </summary>
        private void EndCheckAppication()
        {
            if (this.isHaveCriticalError)
            {
                rtbInfo.Visible = true;
                // This print sets the critical flag again, which has no further effect.
                this.PrintCriticalError(localRm.GetString("label_app_critical_error") + Environment.NewLine);
                btnContinue.Click += new EventHandler(btnContinue_Click_Close);
                btnContinue.Text = localRm.GetString("label_btn_close");
            }
            else if (this.isHaveError)
            {
                rtbInfo.Visible = true;
                this.PrintError(localRm.GetString("label_app_error") + Environment.NewLine);
                btnContinue.Click += new EventHandler(btnContinue_Click);
            }
            else if (this.isHaveWarning)
            {
                rtbInfo.Visible = true;
                this.PrintWarning(localRm.GetString("label_app_warning") + Environment.NewLine);
                btnContinue.Click += new EventHandler(btnContinue_Click);
            }
            else
            {
                btnContinue.Click += new EventHandler(btnContinue_Click);
                // Continues straight away, loading the arm and opening the login dialog inside the
                // Shown handler.
                btnContinue_Click(this, new EventArgs());
            }
        }

        #region Code for the fragment Windows Form Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-held components only on explicit disposal, then lets the base form
            // release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize components.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmStarter));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbInfo = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.rtbInfo = new System.Windows.Forms.RichTextBox();
            this.btnContinue = new System.Windows.Forms.Button();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "tlpMain");
            this.tlpMain.Controls.Add(this.lbInfo, 0, 0);
            this.tlpMain.Controls.Add(this.progressBar, 0, 1);
            this.tlpMain.Controls.Add(this.rtbInfo, 0, 2);
            this.tlpMain.Controls.Add(this.btnContinue, 0, 3);
            this.tlpMain.Name = "tlpMain";
            // 
            // lbInfo
            // 
            resources.ApplyResources(this.lbInfo, "lbInfo");
            this.lbInfo.Name = "lbInfo";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // rtbInfo
            // 
            this.rtbInfo.BackColor = System.Drawing.SystemColors.Info;
            this.rtbInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbInfo, "rtbInfo");
            this.rtbInfo.Name = "rtbInfo";
            this.rtbInfo.ReadOnly = true;
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            // 
            // FrmStarter
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.tlpMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FrmStarter";
            this.Shown += new System.EventHandler(this.FrmStarter_Shown);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Placed in tlpMain rows 0 to 3: the step label, the progress bar, the colored log and the
        /// continue button.
        /// </summary>
        private System.Windows.Forms.Label lbInfo;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.RichTextBox rtbInfo;
        private System.Windows.Forms.Button btnContinue;
        #endregion
    }
}
