// Stand-in for the NHibernate.Mapping.Attributes library, which no registry serves: builds the
// hbm.xml of a class from its mapping attributes by reflection.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NHibernate.Mapping.Attributes
{
    public class HbmSerializer
    {
        public static readonly HbmSerializer Default = new HbmSerializer();

        /// <summary>
        /// Gives the hbm.xml (urn:nhibernate-mapping-2.2) of a class marked [Class], with the mapped
        /// properties it declares or inherits; the id is written first, as the schema wants.
        /// </summary>
        public Stream Serialize(Type type)
        {
            ClassAttribute cls = (ClassAttribute)Attribute.GetCustomAttribute(type, typeof(ClassAttribute), false);
            XElement classXml = new XElement(BaseAttribute.Ns + "class",
                BaseAttribute.Attr("name", BaseAttribute.TypeName(cls.NameType)),
                BaseAttribute.Attr("table", cls.Table), BaseAttribute.Attr("lazy", cls.Lazy));

            var members = type.GetProperties()
                .Select(p => new { p.Name, attrs = Attribute.GetCustomAttributes(p, typeof(BaseAttribute)).Cast<BaseAttribute>().OrderBy(a => a.Position).ToList() })
                .Where(m => m.attrs.Count > 0)
                .OrderBy(m => !(m.attrs[0] is IdAttribute));
            foreach (var m in members)
            {
                XElement element = m.attrs[0].ToXml(m.Name);
                element.Add(m.attrs.Skip(1).Select(a => a.ToXml(m.Name)));
                classXml.Add(element);
            }

            MemoryStream stream = new MemoryStream();
            new XDocument(new XElement(BaseAttribute.Ns + "hibernate-mapping", new XAttribute("auto-import", true), classXml)).Save(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
