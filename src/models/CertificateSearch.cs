using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Full-text row of one certificate: its item titles joined with spaces. The id is the
    /// certificate's own id, so it is assigned, not generated.
    /// </summary>
    [Class(Table = "CERTIFICATE_SEARCH", NameType = typeof(CertificateSearch), Lazy = false)]
    public class CertificateSearch : AbstractModel
    {
        private int id;
        private string title;

        public CertificateSearch()
        {
        }

        public CertificateSearch(int id, string title)
        {
            this.id = id;
            this.title = title;
        }

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "assigned")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Property(0, Column = "TITLE")]
        public virtual string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
}
