/*
 * Maps one line of a certificate to the CERTIFICATE_ITEM table, writes each text field as an XML
 * attribute, and links the line to its owning Certificate through a many-to-one join. Lines can
 * form a tree in memory through Parent and SubItems, neither of which carries a column mapping. A
 * copy constructor and Clone produce copies that are not attached to a certificate. The
 * IDataErrorInfo indexer checks text lengths against the column lengths declared on the properties
 * and stores the latest message for Error to return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Mapping.Attributes;
using System.Xml.Serialization;
using JalvaTor.Framework.model;
using System.ComponentModel;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Lazy = false turns off proxying for this class, so loads return real instances and the
    /// non-virtual members work directly.
    /// </summary>
    [Class(Table = "CERTIFICATE_ITEM", NameType = typeof(CertificateItem), Lazy = false)]
    [XmlRoot("CERTIFICATE_ITEM")]
    public class CertificateItem : AbstractModel, IDataErrorInfo
    {
        private int id;
        private int idx;

        private string itemOrder;
        private string packageCount;
        private string packageType;
        private string title;
        private string origin;
        private string itemCount;
        private string documents;
        private string quantity;

        private Certificate certificate;

        /// <summary>
        /// No constructor shown assigns this list, so it stays null until a caller sets SubItems.
        /// </summary>
        private IList<CertificateItem> subItems;

        private CertificateItem parent;

        public CertificateItem() { }

        /// <summary>
        /// Copies only the seven text fields that the main constructor takes, so Quantity, Id, Idx,
        /// Certificate and SubItems keep their defaults. The copy is placed under item as its
        /// Parent, but item's own SubItems list is not updated.
        /// </summary>
        public CertificateItem(CertificateItem subItem, CertificateItem item) : this(subItem.itemOrder, subItem.packageCount, subItem.packageType, subItem.title, subItem.origin, subItem.itemCount, subItem.documents)
        {
            this.parent = item;
        }

        public CertificateItem(string itemOrder, string packageCount, string packageType, string title, string origin, string itemCount, string documents)
        {
            this.itemOrder = itemOrder;
            this.packageCount = packageCount;
            this.packageType = packageType;
            this.title = title;
            this.origin = origin;
            this.itemCount = itemCount;
            this.documents = documents;
        }

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id"), Generator(1, Class = "increment")]
        [XmlIgnore]
        public virtual int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [Property(Column = "IDX"), XmlIgnore]
        public virtual int Idx
        {
            get { return this.idx; }
            set { this.idx = value; }
        }

        [XmlAttribute("itemOrder")]
        [Property(Column = "ITEMORDER", Length = 772)]
        public virtual string ItemOrder
        {
            get { return this.itemOrder; }
            set { this.itemOrder = value; }
        }

        [XmlAttribute("packageCount")]
        [Property(Column = "PACKAGECOUNT", Length = 2600)]
        public virtual string PackageCount
        {
            get { return this.packageCount; }
            set { this.packageCount = value; }
        }

        /// <summary>
        /// Joins count and type with a space: 10 and box give "10 box", only a type gives " box"
        /// with a leading space, only a count gives "10", and neither gives an empty string.
        /// </summary>
        [XmlIgnore]
        public string PackageCountString
        {
            get { return (!string.IsNullOrEmpty(this.packageCount) ? this.packageCount : "") + (!string.IsNullOrEmpty(this.packageType) ? " " + this.packageType : ""); }
        }

        [Property(Column = "PACKAGETYPE", Length = 2600)]
        [XmlAttribute("packageType")]
        public virtual string PackageType
		{
            get { return this.packageType; }
            set { this.packageType = value; }
		}

        [Property(Column = "TITLE")]
        [XmlAttribute("title")]
        [CriterionElement(value = Condition.LIKE_START)]
        public virtual string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        [XmlAttribute("origin")]
        [CriterionElement(value = Condition.EQUALS)]
        [Property(Column = "ORIGIN", Length = 2300)]
        public virtual string Origin
        {
            get { return this.origin; }
            set { this.origin = value; }
        }

        /// <summary>
        /// The XML attribute is named koltov while the property and column are named ItemCount, so
        /// XML consumers have to use koltov.
        /// </summary>
        [XmlAttribute("koltov")]
        [Property(Column = "ItemCount", Length = 50)]
        public virtual string ItemCount
        {
            get { return this.itemCount; }
            set { this.itemCount = value; }
        }

        [XmlIgnore]
        public string ItemCountString
        {
            get { return itemCount; }
        }

        [Property(Column = "DOCUMENTS", Length = 2600)]
        [XmlAttribute("documents")]
        public virtual string Documents
		{
            get { return this.documents; }
            set { this.documents = value; }
		}
        
        [XmlAttribute("quantity")]
        [Property(Column = "QUANTITY", Length = 2450)]
        public virtual string Quantity
        {
            get { return this.quantity; }
            set { this.quantity = value; }
        }



        /// <summary>
        /// FetchMode.Join loads the owning certificate in the same query as the item; the link is
        /// not written to XML.
        /// </summary>
        [ManyToOne(ClassType = typeof(Certificate), Column = "Certificate", Fetch = FetchMode.Join), XmlIgnore]
        public Certificate Certificate
        {
            get { return this.certificate; }
            set { this.certificate = value; }
        }

        [XmlIgnore]
        public IList<CertificateItem> SubItems
        {
            get { return this.subItems; }
            set { this.subItems = value; }
        }

        [XmlIgnore]
        public CertificateItem Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        public override string getDescription()
        {
            // Returns the id in parentheses, for example "(15)"; an item whose Id was never
            // assigned gives "(0)".
            return "(" + this.id + ")";
        }

        public CertificateItem Clone()
        {
            // After base.Clone, Id is reset to 0 and Certificate to null, so the copy is not tied
            // to the original's row or owner and can be attached to another certificate.
            CertificateItem item = (CertificateItem)base.Clone();
            item.Id = 0;
            item.Certificate = null;
            return item;
        }



        /// <summary>
        /// Shared by the indexer and Error: every indexer read overwrites it, so Error reflects
        /// only the column checked last.
        /// </summary>
        private string _lastError = "";

        [XmlIgnore]
        public string this[string columnName]
        {
            get
            {
                // Cleared first so that a column which now passes does not keep a message left
                // over from an earlier check.
                this._lastError = "";
                // Each limit equals the Length on the matching Property attribute, and null or
                // empty values always pass; a 772-character ItemOrder passes while 773 characters
                // fails.
                switch (columnName)
                {
                    case "ItemOrder":
                        if (!string.IsNullOrEmpty(this.itemOrder) && this.itemOrder.Length > 772)
                            this._lastError = "Номер строки не должен привышать 772 знаков.";
                        break;

                    case "PackageCount":
                        if (!string.IsNullOrEmpty(this.packageCount) && this.packageCount.Length > 2600)
                            this._lastError = "Кол-во мест не должен привышать 2600 знаков.";
                        break;

                    case "PackageType":
                        if (!string.IsNullOrEmpty(this.packageType) && this.packageType.Length > 2600)
                            this._lastError = "Вид упаковки не должен привышать 2600 знаков.";
                        break;

                    case "Origin":
                        if (!string.IsNullOrEmpty(this.origin) && this.origin.Length > 2300)
                            this._lastError = "Критерий достаточной переработки не должен привышать 2300 знаков.";
                        break;

                    case "ItemCount":
                        if (!string.IsNullOrEmpty(this.itemCount) && this.itemCount.Length > 50)
                            this._lastError = "Количество товара не должен привышать 50 знаков.";
                        break;

                    case "Documents":
                        if (!string.IsNullOrEmpty(this.documents) && this.documents.Length > 2600)
                            this._lastError = "Номер и дата счёта-фактуры не должен привышать 2600 знаков.";
                        break;

                    // Any other column name, including Title and Quantity, gets an empty message.
                    default:
                        this._lastError = "";
                        break;
                }

                return this._lastError;
            }
        }

        /// <summary>
        /// Returns the message from the most recent indexer call, not a summary across all columns;
        /// it is empty before any check runs.
        /// </summary>
        [XmlIgnore]
        public string Error
        {
            get { return this._lastError; }
        }
    }
}
