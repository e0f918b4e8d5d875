using JalvaTor.Framework.model;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Framework.manager
{
    /// <summary>
    /// Registers the workstation from its key file at start-up.
    /// </summary>
    public interface IStarterManager
    {
        IcodInfo LoadIcodFromDisk(string fullPath);

        Arm AddNewArm(IcodInfo info, string version);

        ArmIcod AddNewIcod(IcodInfo info, string fullPath);
    }
}
