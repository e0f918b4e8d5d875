/*
 * Finds the stored version record of one reference file for one workstation through the shared
 * NHibernate session, and keeps a single manager instance for the whole process.
 */
using System;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public class ArmFileVersionManager : OrmModelManager<ArmFileVersion>, IArmFileVersionManager
    {
        private static ArmFileVersionManager instance;

        public static ArmFileVersionManager Instance
        {
            // The instance is created on the first read and then kept.
            get { return instance ?? (instance = new ArmFileVersionManager()); }
        }

        public override Type getModelClass()
        {
            return typeof(ArmFileVersion);
        }

        public ArmFileVersion GetArmFileVersion(Arm arm, string fileName)
        {
            // UniqueResult returns null when nothing matches and throws when more than one row
            // matches, so each arm and file name pair is expected to have at most one row.
            return SessionManager.GetSession()
                .CreateQuery("from ArmFileVersion v where v.Arm = :arm and v.FileName = :fileName")
                .SetParameter("arm", arm).SetParameter("fileName", fileName)
                .UniqueResult<ArmFileVersion>();
        }
    }
}
