/*
 * Reads the registered workstation and loads or stores its settings through the shared NHibernate
 * session, with one manager instance created on first use. Arm does not map its settings, so they
 * reach it only through LoadArmSettings. SaveArmSettings stores whatever object arm.ArmSettings
 * holds at that moment, so it should run after LoadArmSettings has filled it.
 */
using System;
using NHibernate;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public class ArmManager : OrmModelManager<Arm>, IArmManager
    {
        private static ArmManager instance;

        public static ArmManager Instance
        {
            get { return instance ?? (instance = new ArmManager()); }
        }

        public override Type getModelClass()
        {
            return typeof(Arm);
        }

        /// <summary>
        /// A database holds one workstation; should there be more, the first registered is taken.
        /// </summary>
        public Arm GetArm()
        {
            // SetMaxResults(1) keeps UniqueResult from throwing when several rows exist.
            return SessionManager.GetSession().CreateQuery("from Arm a order by a.Id")
                .SetMaxResults(1).UniqueResult<Arm>();
        }

        public void LoadArmSettings(Arm arm)
        {
            ISession session = SessionManager.GetSession();
            ArmSettings settings = session.CreateQuery("from ArmSettings s where s.Arm = :arm")
                .SetParameter("arm", arm).UniqueResult<ArmSettings>();
            if (settings == null)
            {
                // These new settings exist only in memory until SaveArmSettings runs, and
                // SaveOrUpdate then inserts them.
                settings = new ArmSettings() { Arm = arm };
            }
            else
            {
                // The session may still hold the settings with unsaved changes; they are dropped.
                session.Refresh(settings);
            }
            // The arm gets either the refreshed stored settings or the new empty ones.
            arm.ArmSettings = settings;
        }

        public void SaveArmSettings(Arm arm)
        {
            ISession session = SessionManager.GetSession();
            SessionManager.BeginTransaction();
            session.SaveOrUpdate(arm.ArmSettings);
            SessionManager.CommitTransaction();
        }
    }
}
