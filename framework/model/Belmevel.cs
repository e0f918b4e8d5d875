/*
 * Maps one row of BELMEVEL through NHibernate attributes. Unlike the other workstation records
 * here, it holds no Arm reference. Idx is a stored value set by code, separate from the generated
 * Id key.
 */
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// The chamber the workstation belongs to: its number and name from the key file.
    /// </summary>
    [Class(Table = "BELMEVEL", NameType = typeof(Belmevel), Lazy = false)]
    public class Belmevel : AbstractModel
    {
        private int id;
        private int idx;
        private string title;

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Property(0, Column = "IDX")]
        public virtual int Idx
        {
            get { return idx; }
            set { idx = value; }
        }

        [Property(0, Column = "TITLE")]
        public virtual string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
}
