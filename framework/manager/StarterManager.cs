using System;
using System.IO;
using System.Xml.Serialization;
using NHibernate;
using JalvaTor.Framework.model;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Framework.manager
{
    public class StarterManager : OrmModelManager<ArmIcod>, IStarterManager
    {
        public override Type getModelClass()
        {
            return typeof(ArmIcod);
        }

        /// <summary>
        /// The key file holds an IcodInfo written as XML.
        /// </summary>
        public IcodInfo LoadIcodFromDisk(string fullPath)
        {
            using (FileStream stream = File.OpenRead(fullPath))
            {
                return (IcodInfo)new XmlSerializer(typeof(IcodInfo)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Registers the workstation and its chamber with the numbers of the key file.
        /// </summary>
        public Arm AddNewArm(IcodInfo info, string version)
        {
            Arm arm = new Arm()
            {
                Idx = info.armNr,
                Version = version,
                Belmevel = new Belmevel() { Idx = info.belmevelNr, Title = info.belmevelName }
            };
            ISession session = SessionManager.GetSession();
            SessionManager.BeginTransaction();
            session.Save(arm.Belmevel);
            session.Save(arm);
            SessionManager.CommitTransaction();
            return arm;
        }

        /// <summary>
        /// Records the key file for the registered workstation, which then refers to it as its
        /// ArmIcod. Returns null when no workstation is registered.
        /// </summary>
        public ArmIcod AddNewIcod(IcodInfo info, string fullPath)
        {
            Arm arm = ArmManager.Instance.GetArm();
            if (arm == null)
            {
                return null;
            }
            ArmIcod armIcod = new ArmIcod() { Arm = arm, FileName = fullPath, IcodInfo = info };
            ISession session = SessionManager.GetSession();
            SessionManager.BeginTransaction();
            session.Save(armIcod);
            arm.ArmIcod = armIcod;
            SessionManager.CommitTransaction();
            return armIcod;
        }
    }
}
