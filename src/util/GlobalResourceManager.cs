/*
 * Turns message aliases into text for one culture from two resource sets: the framework's own
 * resources, then this application's. Dots in an alias become underscores before lookup, and case
 * is ignored. When neither set has text, or a lookup throws, the converted alias itself comes
 * back, so "error.system" with no entry returns "error_system". The culture passed to the
 * constructor replaces the current UI culture that the field starts with.
 */
using System;
using System.Text;
using JalvaTor.Framework.util;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace JalvaTor.Brivaria_certificate.util
{
    public class GlobalResourceManager : IGlobalResourceManager
    {
        private ResourceManager _currentResourseManager;
        private ResourceManager _frmwrkResourseManager;
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public GlobalResourceManager(System.Globalization.CultureInfo culture)
        {
            _culture = culture;
            InitManager();
        }

        private void InitManager()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            this._currentResourseManager = new ResourceManager("JalvaTor.Brivaria_certificate.Properties.Resources", executingAssembly);
            _currentResourseManager.IgnoreCase = true;
            // The framework resources are found through the assembly that contains DateUtil.
            Assembly assembly = Assembly.GetAssembly(typeof(JalvaTor.Framework.util.DateUtil));
            this._frmwrkResourseManager = new ResourceManager("JalvaTor.Framework.Properties.Resources", assembly);
            _frmwrkResourseManager.IgnoreCase = true;
        }

        public string GetString(string alias)
        {
            alias = BeforeGetString(alias);
            string ret;
            try {
                // Framework text wins: the application's resources are read only when the
                // framework has no text or an empty one for the alias.
                ret = _frmwrkResourseManager.GetString(alias, _culture);
                if (string.IsNullOrEmpty(ret)) {
                    ret = _currentResourseManager.GetString(alias, _culture);
                    if (string.IsNullOrEmpty(ret))
                    {
                        return alias;
                    }
                }
            }
            catch (Exception)
            {
                return alias; 
            }
            return ret;
        }

        private string BeforeGetString(string alias)
        {
            return alias.Replace(".", "_");
        }
    }
}
