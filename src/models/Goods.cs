/*
 * NHibernate entity for a row of the GOODS table, mapped by attributes with lazy loading off. It
 * holds an ID and a title, and its description combines them, so title Tea with id 5 gives Tea(5).
 */
using NHibernate.Mapping.Attributes;
using System;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.models
{
    [Class(Table = "GOODS", NameType = typeof(Goods), Lazy = false)]
    public class Goods : AbstractModel
    {
        private int id;
        private string title;

        public Goods()
        {
        }

        public Goods(string title)
        {
            this.title = title;
        }

        /// <summary>
        /// The increment generator takes the highest existing ID plus one when NHibernate saves a
        /// Goods, whereas FillGoods inserts its rows with the GEN_goods_ID sequence.
        /// </summary>
        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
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

        public override string getDescription()
        {
            return title + "(" + id + ")";
        }
    }
}
