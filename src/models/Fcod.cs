using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Reference row received from the central office: Type 2 rows are service marks (Description
    /// is used), Type 3 rows are origin criteria (Code is used).
    /// </summary>
    [Class(Table = "COD_F", NameType = typeof(Fcod), Lazy = false)]
    public class Fcod : AbstractModel
    {
        private int id;
        private string code;
        private string description;
        private uint type;

        [Id(0, TypeType = typeof(int), Name = "Id", Column = "ID"), Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Property(0, Column = "CODE", Length = 100)]
        public virtual string Code
        {
            get { return code; }
            set { code = value; }
        }

        [Property(0, Column = "DESCRIPTION", Length = 1000)]
        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }

        [Property(0, Column = "TYPE")]
        public virtual uint Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
