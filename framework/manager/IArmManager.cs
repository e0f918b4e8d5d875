using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public interface IArmManager
    {
        /// <summary>
        /// The registered workstation, or null when none is registered yet.
        /// </summary>
        Arm GetArm();

        /// <summary>
        /// (Re)loads arm.ArmSettings from the database; a workstation without stored settings
        /// gets empty ones.
        /// </summary>
        void LoadArmSettings(Arm arm);

        /// <summary>
        /// Stores arm.ArmSettings.
        /// </summary>
        void SaveArmSettings(Arm arm);
    }
}
