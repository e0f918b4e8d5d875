using System.Reflection;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;

namespace JalvaTor.Framework.service
{
    /// <summary>
    /// What the running program shares: its assembly, resources, database, workstation and user.
    /// Each value is null until it is set.
    /// </summary>
    public static class GlobalContextService
    {
        private static string assemblyName;
        private static Assembly assembly;
        private static IGlobalResourceManager globalResourceManager;
        private static string dbmsExePath;
        private static string aliasLdb;
        private static NHibernateSessionManager sessionManager;
        private static Arm currentArm;
        private static UserProfile currentUser;

        public static void SetAssemblyName(string name)
        {
            assemblyName = name;
        }

        public static string GetAssemblyName()
        {
            return assemblyName;
        }

        public static void SetAssembly(Assembly value)
        {
            assembly = value;
        }

        public static Assembly GetAssembly()
        {
            return assembly;
        }

        public static void SetGlobalResourseManager(IGlobalResourceManager manager)
        {
            globalResourceManager = manager;
        }

        public static IGlobalResourceManager GetGlobalResourseManager()
        {
            return globalResourceManager;
        }

        /// <summary>
        /// The database server's executable.
        /// </summary>
        public static void SetDBMSExePath(string path)
        {
            dbmsExePath = path;
        }

        public static string GetDBMSExePath()
        {
            return dbmsExePath;
        }

        /// <summary>
        /// The database file the alias of aliases.conf points at.
        /// </summary>
        public static void SetAliasLdb(string alias)
        {
            aliasLdb = alias;
        }

        public static string GetAliasLdb()
        {
            return aliasLdb;
        }

        public static void SetNHibernateSessionManager(NHibernateSessionManager manager)
        {
            sessionManager = manager;
        }

        public static NHibernateSessionManager GetNHibernateSessionManager()
        {
            return sessionManager;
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
