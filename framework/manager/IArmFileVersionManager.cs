using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public interface IArmFileVersionManager : IModelManager<ArmFileVersion>
    {
        /// <summary>
        /// The workstation's version record of the named reference file, or null.
        /// </summary>
        ArmFileVersion GetArmFileVersion(Arm arm, string fileName);
    }
}
