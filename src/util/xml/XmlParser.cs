using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.exception;

namespace JalvaTor.Brivaria_certificate.util.xml
{
    /// <summary>
    /// Reads the reference files received from the central office. Each file is checked against
    /// its schema (embedded beside this class) before any row is built, so a file that fails the
    /// check yields no rows at all.
    /// </summary>
    public static class XmlParser
    {
        private static IDictionary<string, XmlSchema> schemas;

        /// <summary>
        /// Loads the schemas once, at start-up.
        /// </summary>
        public static void Init()
        {
            schemas = new Dictionary<string, XmlSchema>();
            foreach (string name in new[] { "ecod.xsd", "fcod.xsd" })
            {
                using (Stream stream = typeof(XmlParser).Assembly.GetManifestResourceStream(typeof(XmlParser).Namespace + "." + name))
                {
                    schemas[name] = XmlSchema.Read(stream, null);
                }
            }
        }

        /// <summary>
        /// Package types: &lt;ecodList&gt;&lt;row code="1" title="..." type="1"/&gt;...&lt;/ecodList&gt;.
        /// </summary>
        public static IList<Ecod> ParseEcod(string xml, string xsdName)
        {
            IList<Ecod> list = new List<Ecod>();
            foreach (XmlElement row in Load(xml, xsdName).DocumentElement.SelectNodes("row"))
            {
                list.Add(new Ecod
                {
                    Code = XmlConvert.ToInt32(row.GetAttribute("code")),
                    Title = row.GetAttribute("title"),
                    Type = XmlConvert.ToInt32(row.GetAttribute("type"))
                });
            }
            return list;
        }

        /// <summary>
        /// Service marks and criteria: &lt;fcodList&gt;&lt;row code="..." description="..." type="3"/&gt;...&lt;/fcodList&gt;.
        /// </summary>
        public static IList<Fcod> ParseFcod(string xml, string xsdName)
        {
            IList<Fcod> list = new List<Fcod>();
            foreach (XmlElement row in Load(xml, xsdName).DocumentElement.SelectNodes("row"))
            {
                list.Add(new Fcod
                {
                    Code = row.GetAttribute("code"),
                    Description = row.GetAttribute("description"),
                    Type = XmlConvert.ToUInt32(row.GetAttribute("type"))
                });
            }
            return list;
        }

        /// <summary>
        /// Malformed XML and schema violations both become AppParseException.
        /// </summary>
        private static XmlDocument Load(string xml, string xsdName)
        {
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(schemas[xsdName]);
            XmlDocument document = new XmlDocument();
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    document.Load(reader);
                }
            }
            catch (XmlException ex)
            {
                throw new AppParseException("error_parse_reference", ex);
            }
            catch (XmlSchemaException ex)
            {
                throw new AppParseException("error_parse_reference", ex);
            }
            return document;
        }
    }
}
