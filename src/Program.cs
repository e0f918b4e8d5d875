/*
 * Starts the desktop application as a single instance. A machine-wide named mutex turns away a
 * second launch. Settings, culture and the global resource manager are then set up in that order,
 * the assembly version is written to the registry, and the starter form runs. When the starter
 * form reports a chosen Arm, its settings are initialised and an outdated range is reset. Helper
 * methods derive the version and the application name, and rewrite the TTSdb alias in the Firebird
 * aliases file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using System.Globalization;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.exception;
using System.Reflection;
using JalvaTor.Brivaria_certificate.settings;
using System.Threading;
using JalvaTor.Framework.settings;
using System.IO;
using System.Text;
using JalvaTor.Brivaria_certificate.util;
using log4net;
using JalvaTor.Brivaria_certificate.util.helper;
using Microsoft.Win32;

namespace JalvaTor.Brivaria_certificate
{
    static class Program
    {
        /// <summary>
        /// The logger is keyed to FrmStarter's type, so messages from Program appear under that
        /// logger's name.
        /// </summary>
        private static readonly ILog log = log4net.LogManager.GetLogger(typeof(FrmStarter));
        /// <summary>
        /// Shared settings instance that Main assigns before any form is created; it is null until
        /// then.
        /// </summary>
        public static JalvaTor.Framework.settings.AppSettings appSettings;

        /// <summary>
        /// Combined with the Global\\ prefix to name the single-instance mutex, so two copies with
        /// different values would not block each other.
        /// </summary>
        private static String appGuid = "B9F8BB6E-52E7-45B2-AA95-D06923C2C4B7";
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // The Global\\ prefix makes the mutex visible across Windows sessions. The using
                // block wraps Application.Run, so the mutex stays alive for as long as the starter
                // form runs.
                using (Mutex mutex = new Mutex(false, "Global\\" + appGuid))
                {
                    // A zero timeout returns at once, and false means another process already owns
                    // the mutex, so this one warns and exits.
                    if (!mutex.WaitOne(0, false))
                    {
                        MessageBox.Show("Приложение уже запущено.", "Предупреждение");
                        return;
                    }
                    appSettings = JalvaTor.Framework.settings.AppSettings.Instance;
                    GlobalContextService.SetAssemblyName(Assembly.GetExecutingAssembly().FullName);
                    GlobalContextService.SetAssembly(Assembly.GetExecutingAssembly());

                    // Culture is applied to the UI thread before the resource manager is built
                    // with it, so localized strings resolve in the configured culture. An unknown
                    // culture name throws and is caught below.
                    CultureInfo culture = SetCultureInfo(appSettings.Culture);
                    IGlobalResourceManager globalResourceManager = new JalvaTor.Brivaria_certificate.util.GlobalResourceManager(culture);
                    GlobalContextService.SetGlobalResourseManager(globalResourceManager);

                    // Both calls must come before the first window is created, because
                    // SetCompatibleTextRenderingDefault throws once a window exists.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    RegistryWriteVersion();
                    FrmStarter starter = new FrmStarter();
                    // Subscribing before Run ensures that OnSetCurrentArm receives every
                    // SetCurrentArm the starter form raises.
                    starter.SetCurrentArm += new FrmStarter.SetCurrentArmEventHandler(OnSetCurrentArm);
                    Application.Run(starter);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and Main then returns; by this point the using block
                // has already disposed the mutex.
                log.Error(e.Message);
            }
        }

        /// <summary>
        /// Writes the major.minor version to the application's key under HKLM. If the key cannot be
        /// opened for writing, the error is swallowed; if the key is absent, nothing is written.
        /// </summary>
        static void RegistryWriteVersion()
        {
            RegistryKey key = null;
            try {
                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quabelix\\TTS", true);
            }
            catch (Exception)
            {
                return;
            }

            if (key != null)
            {
                key.SetValue("Version", GetArmVersion());
                key.Close();
            }
        }


        /// <summary>
        /// A null choice raises AppException with the resource key error_current_armundefined.
        /// Otherwise the default settings are applied before the range year is checked.
        /// </summary>
        private static void OnSetCurrentArm(object sender, JalvaTor.Brivaria_certificate.Forms.events.ChooseEventArgs<JalvaTor.Framework.model.Arm> e)
        {
            Arm choosenArm = e.ChoosenModel;
            if (choosenArm == null)
            {
                throw new AppException("error_current_armundefined");
            }
            ArmSettingsHelper.InitDefaultArmSettings(choosenArm.ArmSettings, choosenArm);
            // Zero means no range year is recorded, so the reset is skipped. A range last modified
            // in an earlier year than DateTime.Now.Year is reset, while one from the current year
            // is kept.
            if (ArmSettingsHelper.RangeModifyYear != 0)
            {
                if (ArmSettingsHelper.RangeModifyYear < DateTime.Now.Year)
                {
                    ArmSettingsHelper.ResetRange(choosenArm.ArmSettings, choosenArm);
                }
            }
        }

        /// <summary>
        /// Sets both the formatting culture and the UI culture on the calling thread, and returns
        /// the same instance so Main can pass it to the resource manager.
        /// </summary>
        static CultureInfo SetCultureInfo(string culture)
        {
            CultureInfo ci = new CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

            return ci;
        }

        public static string GetArmVersion() 
        {
            string[] versions = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Split(new char[] { '.' });
            if (versions.Length < 2)
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            return versions[0] + "." + versions[1];
        }


        /// <summary>
        /// Lower-cased simple assembly name, without version or culture parts.
        /// </summary>
        public static string GetApplicationName()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name.ToLower();
        }

        /// <summary>
        /// Points the TTSdb alias in the Firebird server's aliases.conf at Data\\DBTTS.FDB next to
        /// the executable. A missing registry key, value, directory or file makes it return without
        /// changes.
        /// </summary>
        public static void changeAlias()
        {

            RegistryKey key = null;
            try
            {
                key = Registry.LocalMachine
                    .OpenSubKey("SOFTWARE\\Firebird Project\\Firebird Server\\Instances");
            }
            catch (Exception )
            {
                return;
            }

            if (key == null)
            {
                return;
            }
            // The DefaultInstance value is used as the directory that holds aliases.conf.
            var path = (string)key.GetValue("DefaultInstance");
            key.Close();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                return;
            }

            FileInfo file = new FileInfo(dir.FullName + "aliases.conf");
            if (!file.Exists)
            {
                return;
            }
            // The whole file is read into memory so it can be rewritten with every other line in
            // its original order.
            string[] lines = File.ReadAllLines(file.FullName, Encoding.GetEncoding(1251));
            List<string> list = new List<string>();
            bool aliasExists = false;

            foreach (var line in lines)
            {
                // The match is case-sensitive and only at the very start of the line, so an
                // indented or commented-out alias is copied unchanged. Every matching line is
                // replaced by the same new entry.
                if (line.StartsWith("TTSdb"))
                {
                    list.Add("TTSdb = " + Path.GetDirectoryName(Application.ExecutablePath) + "\\Data\\DBTTS.FDB");
                    aliasExists = true;
                }
                else
                {
                    list.Add(line);
                }
            }
            // If no line matched, the alias is appended at the end, so the rewritten file always
            // defines it.
            if (!aliasExists)
            {
                list.Add("TTSdb = " + Path.GetDirectoryName(Application.ExecutablePath) + "\\Data\\DBTTS.FDB");
            }


            if (list.Count > 0)
            {
                lines = new string[list.Count];
                list.CopyTo(lines);
                // The file is written back in code page 1251, the one it was read in.
                File.WriteAllLines(file.FullName, lines, Encoding.GetEncoding(1251));
            }
        }


        
    }
}
