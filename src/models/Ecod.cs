/*
 * Maps one row of the COD_E_PACKAGETYPE table, a code with a title and a type, loaded eagerly
 * rather than through a proxy. Type starts at 1 in every new instance; the title constructor also
 * sets code 0. NHibernate's increment generator assigns the Id as one more than the highest Id
 * already stored. Title searches use a Like condition, and getDescription gives code then Id in
 * brackets, for example code 5 with Id 12 gives "5(12)".
 */
using System;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Brivaria_certificate.manager;
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Brivaria_certificate.models
{
    [ManagerClassAttribute(manager = typeof(CodEManager))]
    [Class(Table = "COD_E_PACKAGETYPE", NameType = typeof(Ecod), Lazy = false)]
    public class Ecod : AbstractModel
    {
        private int id;
        private int code;
        private string title;
        private int type;

        public Ecod() {
            this.type = 1;
        }

        public Ecod(string title)
            : this()
        {
            this.code = 0;
            this.title = title;
        }

        [Id(0, TypeType = typeof(int), Name = "Id", Column = "ID"), Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { this.id = value; }
        }

        [Property(0, Column = "CODE")]
        public virtual int Code
        {
            get { return code; }
            set { this.code = value; }
        }

        [CriterionElement(value = JalvaTor.Framework.util.enumeration.Condition.Like)]
        [Property(0, Column = "TITLE")]
        public virtual string Title
        {
            get { return title; }
            set { this.title = value; }
        }

        [Property(0, Column = "TYPE")]
        public virtual int Type
        {
            get { return type; }
            set { this.type = value; }
        }

        public override String getDescription()
        {
            return code + "(" + id + ")";
        }
    }
}
