using System;
using System.Xml.Serialization;
using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Expertise (date and number) of a certificate. The CERTIFICATE key column is written by the
    /// certificate's bag, so the back-reference is not mapped here, nor written to XML.
    /// </summary>
    [Class(Table = "EXPERTISE", NameType = typeof(Expertise), Lazy = false)]
    public class Expertise : AbstractModel
    {
        private int id;
        private int idx;
        private DateTime? edate;
        private string enumber;
        private Certificate certificate;

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id"), Generator(1, Class = "increment")]
        [XmlIgnore]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Property(Column = "IDX"), XmlIgnore]
        public virtual int Idx
        {
            get { return idx; }
            set { idx = value; }
        }

        [Property(Column = "EDATE")]
        public virtual DateTime? Edate
        {
            get { return edate; }
            set { edate = value; }
        }

        [Property(Column = "ENUMBER", Length = 100)]
        public virtual string Enumber
        {
            get { return enumber; }
            set { enumber = value; }
        }

        [XmlIgnore]
        public Certificate Certificate
        {
            get { return certificate; }
            set { certificate = value; }
        }

        /// <summary>
        /// The copy is saved as a new row and belongs to no certificate until it is added to one.
        /// </summary>
        public Expertise Clone()
        {
            Expertise expertise = (Expertise)base.Clone();
            expertise.Id = 0;
            expertise.Certificate = null;
            return expertise;
        }
    }
}
