/*
 * Maps a counterparty record to the CONTRAGENT table through NHibernate mapping attributes, with
 * lazy loading turned off. The INN, title and address columns are marked for LIKE matching in
 * search criteria. getDescription builds a short label from the INN and the key.
 */
using System;
using NHibernate.Mapping.Attributes;
using NHibernate.Criterion;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Framework.util.enumeration;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.models
{
    [Class(Table = "CONTRAGENT", NameType = typeof(Contragent), Lazy = false)]
    public class Contragent : AbstractModel
    {
        private int id;
        private string inn;
        private string title;
        private string address;

        /// <summary>
        /// The increment generator assigns the largest stored ID plus one when a record is
        /// inserted.
        /// </summary>
        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            set { id = value; }
            get { return id; }
        }

        /// <summary>
        /// The INN column holds at most 10 characters.
        /// </summary>
        [Property(0, Column = "INN", Length = 10)]
        [CriterionElement(value = Condition.LIKE)]
        public virtual string Inn
        {
            set { inn = value; }
            get { return inn; }
        }

        [Property(0, Column = "TITLE", Length = 720)]
        [CriterionElement(value = Condition.LIKE)]
        public virtual string Title
        {
            set { title = value; }
            get { return title; }
        }

        [Property(0, Column = "ADDRESS", Length = 720)]
        [CriterionElement(value = Condition.LIKE)]
        public virtual string Address
        {
            set { address = value; }
            get { return address; }
        }

        public override string getDescription()
        {
            // An INN of "7700" with id 5 gives "7700(5)". A null INN concatenates as empty and
            // gives "(5)".
            return inn + "(" + id + ")";
        }

    }
}
