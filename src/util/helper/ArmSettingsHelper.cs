/*
 * Holds the settings of an Arm. InitDefaultArmSettings loads an arm's settings, writes a default
 * value for each known key that reads as empty, zero or false, saves them and makes that arm
 * current. The static properties then read and write single keys on the settings of whatever arm
 * GlobalContextService holds, so a current arm must be set before they are used, and their setters
 * call no save. ResetRange clears the certificate number range with the same load, change, save
 * and set-current steps.
 */
using JalvaTor.Framework.util;
using JalvaTor.Framework.settings;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;

namespace JalvaTor.Brivaria_certificate.util.helper
{
    public static class ArmSettingsHelper
    {
        /// <summary>
        /// Works on arm.ArmSettings. The settings are loaded first so that checks see stored
        /// values, and saved at the end before the arm becomes current.
        /// </summary>
        public static void InitDefaultArmSettings(this ArmSettings armSettings, Arm arm)
        {
            var settingManager = ArmManager.Instance;
            settingManager.LoadArmSettings(arm);
            // Each key is written only when it already reads as the default, so stored non-default
            // values are kept and the key is given an explicit value. The same pattern is used for
            // every key below.
            if (string.IsNullOrEmpty(arm.ArmSettings.GetString("BelmevelInfo")))
            {
                arm.ArmSettings.SetString("BelmevelInfo", string.Empty);
            }
            if (string.IsNullOrEmpty(arm.ArmSettings.GetString("Expert")))
            {
                arm.ArmSettings.SetString("Expert", string.Empty);
            }
            if (arm.ArmSettings.GetInt("ReferenceNrStart") == 0)
            {
                arm.ArmSettings.SetInt("ReferenceNrStart", 0);
            }
            if (arm.ArmSettings.GetInt("ReferenceNrEnd") == 0)
            {
                arm.ArmSettings.SetInt("ReferenceNrEnd", 0);
            }
            if (string.IsNullOrEmpty(arm.ArmSettings.GetString("ArchiveFilePath")))
            {
                arm.ArmSettings.SetString("ArchiveFilePath", string.Empty);
            }
            if (!arm.ArmSettings.GetBool("CreateArchWhenStart"))
            {
                arm.ArmSettings.SetBool("CreateArchWhenStart", false);
            }
            if (!arm.ArmSettings.GetBool("CreateArchWhenFinished"))
            {
                arm.ArmSettings.SetBool("CreateArchWhenFinished", false);
            }
            if (!arm.ArmSettings.GetBool("ReferBlankNr"))
            {
                arm.ArmSettings.SetBool("ReferBlankNr", false);
            }
            if (arm.ArmSettings.GetInt("LastBlankNr") == 0)
            {
                arm.ArmSettings.SetInt("LastBlankNr", 0);
            }

            // Saving comes before SetCurrentArm, so the properties below read the saved settings
            // of this arm.
            settingManager.SaveArmSettings(arm);
            GlobalContextService.SetCurrentArm(arm);
        }

        /// <summary>
        /// Информация для сертификата происхождения.
        /// </summary>
        public static string BelmevelInfo
        {
            get
            {
                // All properties read from GlobalContextService.GetCurrentArm(), so they see
                // whichever arm was made current last.
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetString(
                        "BelmevelInfo");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetString("BelmevelInfo",
                                                                    value);
            }
        }

        /// <summary>
        /// Имя эксперта.
        /// </summary>
        public static string Expert
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetString("Expert");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetString("Expert",
                                                                    value);
            }
        }

        /// <summary>
        /// Начальный номер сертификата.
        /// </summary>
        public static int ReferenceNrStart
        {
            // Start of the certificate number range; ResetRange sets it back to 0.
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetInt(
                        "ReferenceNrStart");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetInt("ReferenceNrStart",
                                                                    value);
            }
        }

        /// <summary>
        /// Конечный номер сертификата.
        /// </summary>
        public static int ReferenceNrEnd
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetInt(
                        "ReferenceNrEnd");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetInt("ReferenceNrEnd",
                                                                    value);
            }
        }

        /// <summary>
        /// Создавать архив при входе.
        /// </summary>
        public static bool CreateArchWhenStart
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetBool(
                         "CreateArchWhenStart");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetBool(
                    "CreateArchWhenStart",
                    value);
            }
        }

        /// <summary>
        /// Создавать архив при выходе.
        /// </summary>
        public static bool CreateArchWhenFinished
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetBool(
                         "CreateArchWhenFinished");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetBool(
                    "CreateArchWhenFinished",
                    value);
            }
        }

        /// <summary>
        /// Привязка сертификата к номеру бланка.
        /// </summary>
        public static bool ReferBlankNr
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetBool(
                         "ReferBlankNr");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetBool(
                    "ReferBlankNr",
                    value);
            }
        }

        /// <summary>
        /// Путь к архиву.
        /// </summary>
        public static string ArchiveFilePath
        {
            get
            {
                return
                    GlobalContextService.GetCurrentArm().ArmSettings.GetString(
                         "ArchiveFilePath");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetString(
                    "ArchiveFilePath",
                    value);
            }
        }

        /// <summary>
        /// Получить диапазон корректировки.
        /// </summary>
        public static int RangeModifyYear
        {
            // RangeModifyYear is not among the keys that InitDefaultArmSettings sets, so its value
            // depends on what is already stored.
            get
            {
                return
                   GlobalContextService.GetCurrentArm().ArmSettings.GetInt(
                        "RangeModifyYear");
            }

            set
            {
                GlobalContextService.GetCurrentArm().ArmSettings.SetInt("RangeModifyYear", 
                    value);
            }
        }

        /// <summary>
        /// Sets both bounds of the reference number range to 0, saves, and makes the arm current so
        /// the properties return the cleared range.
        /// </summary>
        public static void ResetRange(this ArmSettings armSettings, Arm arm)
        {
            var settingManager = ArmManager.Instance;
            settingManager.LoadArmSettings(arm);
            arm.ArmSettings.SetInt("ReferenceNrStart", 0);
            arm.ArmSettings.SetInt("ReferenceNrEnd", 0);
            settingManager.SaveArmSettings(arm);
            GlobalContextService.SetCurrentArm(arm);
        }
    }
}
