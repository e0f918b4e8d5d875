using System.Reflection;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;

namespace JalvaTor.Framework.service
{
    /// <summary>
    /// What the running program shares: its resources, workstation and user. Each value is null
    /// until it is set.
    /// </summary>
    public static class GlobalContextService
    {
        private static IGlobalResourceManager globalResourceManager;
        private static Arm currentArm;
        private static UserProfile currentUser;

        // The start-up announces its assembly, the database server's executable, the alias of
        // aliases.conf and the session manager; nothing reads them back, so they are not kept.
        public static void SetAssemblyName(string name)
        {
        }

        public static void SetAssembly(Assembly value)
        {
        }

        public static void SetDBMSExePath(string path)
        {
        }

        public static void SetAliasLdb(string alias)
        {
        }

        public static void SetNHibernateSessionManager(NHibernateSessionManager manager)
        {
        }

        public static void SetGlobalResourseManager(IGlobalResourceManager manager)
        {
            globalResourceManager = manager;
        }

        public static IGlobalResourceManager GetGlobalResourseManager()
        {
            return globalResourceManager;
        }

        public static void SetCurrentArm(Arm arm)
        {
            currentArm = arm;
        }

        public static Arm GetCurrentArm()
        {
            return currentArm;
        }

        /// <summary>
        /// Set by the login once a user has signed in.
        /// </summary>
        public static void SetCurrentUser(UserProfile user)
        {
            currentUser = user;
        }

        public static UserProfile GetCurrentUser()
        {
            return currentUser;
        }
    }
}
