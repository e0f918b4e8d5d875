/*
 * Holds the settings as an in-memory dictionary that NHibernate reads and writes only through the
 * Settings property. The getter serializes the whole dictionary to one XML string, and the setter
 * replaces the dictionary with what it parses. The typed getters parse the text that GetString
 * returns, and the typed setters store the value's ToString form under the key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// The named settings of one workstation, stored in one row as an XML element per key.
    /// A missing key reads as null, 0 or false. The setters change only this object; ArmManager
    /// saves it.
    /// </summary>
    [Class(Table = "ARM_SETTINGS", NameType = typeof(ArmSettings), Lazy = false)]
    public class ArmSettings : AbstractModel
    {
        private int id;
        private Arm arm;
        /// <summary>
        /// Starts empty, so a new object saved without any Set call stores "&lt;settings /&gt;".
        /// </summary>
        private IDictionary<string, string> values = new Dictionary<string, string>();

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [ManyToOne(ClassType = typeof(Arm), Column = "ARM", NotNull = true)]
        public virtual Arm Arm
        {
            get { return arm; }
            set { arm = value; }
        }

        /// <summary>
        /// The stored form, e.g. "&lt;settings&gt;&lt;Expert&gt;Ivanov&lt;/Expert&gt;&lt;/settings&gt;".
        /// </summary>
        [Property(0, Column = "SETTINGS")]
        public virtual string Settings
        {
            get
            {
                // Each key becomes an element name, so a key that is not a valid XML name, such as
                // one with a space or a leading digit, makes XElement throw here.
                return new XElement("settings", values.Select(v => new XElement(v.Key, v.Value)))
                    .ToString(SaveOptions.DisableFormatting);
            }
            // Two elements with the same name make ToDictionary throw, and a null or malformed
            // column value throws from XElement.Parse.
            set { values = XElement.Parse(value).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value); }
        }

        public virtual string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public virtual void SetString(string key, string value)
        {
            // A null value is kept as null, but it is written as an empty element and reads back
            // as "" after a reload.
            values[key] = value;
        }

        public virtual int GetInt(string key)
        {
            string value = GetString(key);
            // Non-numeric text such as "abc" throws FormatException.
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
        }

        public virtual void SetInt(string key, int value)
        {
            values[key] = value.ToString();
        }

        public virtual bool GetBool(string key)
        {
            string value = GetString(key);
            // bool.Parse ignores case, so "True" and "false" both parse, but "1" or "yes" throws.
            return !string.IsNullOrEmpty(value) && bool.Parse(value);
        }

        public virtual void SetBool(string key, bool value)
        {
            values[key] = value.ToString();
        }
    }
}
