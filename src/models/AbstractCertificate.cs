/*
 * Holds the shared fields of a certificate record and maps each one to a database column through
 * NHibernate mapping attributes, while XML serialization attributes choose which values appear as
 * XML attributes. Dates are kept out of XML as DateTime values and are exposed instead through
 * string properties that format them as dd.MM.yyyy. The Created and Modified setters keep
 * CreatedModified on the later of the two stamps. The reference number is read and rebuilt as a
 * one-character prefix, a three-character part and a remainder. Many properties also carry
 * CriterionElement attributes that name a Condition and, on some, an expression name.
 */
using System;
using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.enumeration;
using System.Xml.Serialization;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Mapped properties are virtual, which NHibernate needs for proxying, while the computed
    /// string and helper members are not virtual and carry no column mapping.
    /// </summary>
    public class AbstractCertificate : AbstractModel
    {
        private int id;
        private int status;
        private Arm arm;
        private DateTime created;
        private int blankNo;
        private string referenceNo;
        private string expert;
        private DateTime modified;
        private string modifierExpert;
        private string modificationComment;
        private string hasDuplicate;
        private string duplicateFor;
        private string replacedBy;
        private string replacementFor;
        private DateTime issued;
        private DateTime declaration;
        private string issueExpert;
        private string comment;
        private string sender;
        private string senderAddress;
        private string declaratorFio;
        /// <summary>
        /// Holds the timestamp used by the CreatedModifiedFrom and CreatedModifiedTo criteria; the
        /// Created and Modified setters write it as well as its own setter, so it normally holds
        /// Modified once that is set and Created otherwise.
        /// </summary>
        private DateTime createdModified;
        
        /// <summary>
        /// Primary key in column ID; the increment generator has NHibernate assign the next value
        /// on insert, and the key is left out of XML.
        /// </summary>
        [XmlIgnore]
        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        private string createdCert;
        private string modifiedCert;
        private string issuedCert;
        private string declarationCert;
        private string supportInfo;

        [CriterionElement(value = Condition.EQUALS)]
        [Property(Column = "STATUS")]
        [XmlAttribute("status")]
        public virtual int Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        /// <summary>
        /// Many-to-one link stored in column ARM and declared NotNull in the mapping; it is not
        /// written to XML.
        /// </summary>
        [ManyToOne(ClassType = typeof(Arm), Column = "ARM", NotNull = true), XmlIgnore]
        public virtual Arm Arm
        {
            get { return this.arm; }
            set { this.arm = value; }
        }

        /// <summary>
        /// Two CriterionElement entries attach this one column to the CreatedFrom expression name
        /// with GE and to CreatedTo with LE.
        /// </summary>
        [CriterionElement(expressionName = "CreatedFrom", value = Condition.GE)]
        [CriterionElement(expressionName = "CreatedTo", value = Condition.LE)]
        [Property(Column = "CREATED"), XmlIgnore]
        public virtual DateTime Created
        {
            get { return this.created; }
            set
            { 
                this.created = value;
                // This check reads the current modified value, so the outcome does not depend on
                // which setter runs first. If Modified already holds a real value, CreatedModified
                // keeps it. Otherwise CreatedModified takes Created, and a later non-MinValue
                // Modified replaces it.
                if (this.modified == DateTime.MinValue) // createdModified ulang hanya dibuat saat cert di insert, bukan saat update
                    createdModified = this.created;
            }
        }
        [Property(Column = "BLANKNO"), XmlAttribute("blankNo")]
        [CriterionElement(value = Condition.EQUALS)]
        public virtual int BlankNo
        {
            get { return blankNo; }
            set { blankNo = value; }
        }

        public string GetBlankNo()
        {
            // Pads to seven digits, so 42 becomes 0000042; a number with eight or more digits
            // prints in full with nothing cut off.
            return this.blankNo.ToString("0000000");
        }

        /// <summary>
        /// Mapped to a ten-character REFERENCENO column; the CriterionElement entries register this
        /// one property under several expression names, using LIKE or LIKE_END conditions.
        /// </summary>
        [Property(Column = "REFERENCENO", Length = 10)]
        [CriterionElement(value = Condition.LIKE, expressionName = "RefNoNr")]
        [CriterionElement(value = Condition.LIKE, expressionName = "RefNoBelmevelNr")]
        [XmlAttribute("referenceNo")]
        [CriterionElement(value = Condition.LIKE_END, expressionName = "ReferenceNo")]
        [CriterionElement(value = Condition.LIKE, expressionName = "RefYear")]
        public virtual string ReferenceNo
        {
            get { return this.referenceNo; }
            set { this.referenceNo = value; }
        }

        /// <summary>
        /// A non-empty value shorter than one character cannot occur, but any value shorter than
        /// four characters makes GetRefNoBelmevelNr throw.
        /// </summary>
        public string GetRefNoYNr()
        {
            // Returns the first character of the reference number, for example A from A123456; a
            // null or empty reference gives an empty string.
            if (!string.IsNullOrEmpty(this.referenceNo))
                return this.referenceNo.Substring(0, 1);
            return "";
        }

        public string GetRefNoBelmevelNr()
        {
            // Returns the three characters at positions 1 to 3, so A123456 gives 123.
            if (!string.IsNullOrEmpty(this.referenceNo))
                return this.referenceNo.Substring(1, 3);
            return "";
        }

        /// <summary>
        /// Returns the part of the reference number from position 4 onward and is not mapped
        /// itself; A123456 gives 456, and a reference of exactly four characters gives an empty
        /// string.
        /// </summary>
        [XmlIgnore]
        public string RefNoNr
        {
            get
            {
                if (!string.IsNullOrEmpty(this.referenceNo))
                    return this.referenceNo.Substring(4);
                return "";
            }
            set
            {
                // Rebuilds ReferenceNo by keeping the current four-character prefix and replacing
                // the rest: with A123456, assigning 789 gives A123789. With a null or empty
                // reference both prefix parts are empty, so the result is just the new value.
                this.referenceNo = this.GetRefNoYNr() + this.GetRefNoBelmevelNr() + value;
            }
        }

        [Property(Column = "EXPERT", Length = 100)]
        [CriterionElement(value = Condition.LIKE_START)]
        [XmlAttribute("expert")]
        public virtual string Expert
        {
            get { return this.expert; }
            set { this.expert = value; }
        }
        [XmlIgnore]
        [Property(Column = "MODIFIED")]
        public virtual DateTime Modified
        {
            get { return this.modified; }
            set
            { // createdModified ulang dibuat saat modified tidak MinValue
                this.modified = value;
                // Assigning MinValue, which is what an unset value holds, leaves CreatedModified
                // unchanged, so it keeps the creation stamp.
                if (this.modified != DateTime.MinValue)
                    this.createdModified = this.modified;
            }
        }
        
        [Property(Column = "MODIFIEREXPERT", Length = 100)]
        [CriterionElement(value = Condition.LIKE_START)]
        [XmlAttribute("modifierExpert")]
        public virtual string ModifierExpert
        {
            get { return this.modifierExpert; }
            set { this.modifierExpert = value; }
        }

        [Property(Column = "MODIFICATIONCOMMENT", Length = 1000)]
        [XmlAttribute("modificationComment")]
        public virtual string ModificationComment
        {
            get { return this.modificationComment; }
            set { this.modificationComment = value; }
        }

        [Property(Column = "HASDUPLICATE", Length = 10), XmlAttribute("hasDuplicate")]
        public virtual string HasDuplicate
        {
            get { return this.hasDuplicate; }
            set { this.hasDuplicate = value; }
        }
        [Property(Column = "DUPLICATEFOR", Length = 10), XmlAttribute("duplicateFor")]
        public virtual string DuplicateFor
        {
            get { return this.duplicateFor; }
            set { this.duplicateFor = value; }
        }

        [Property(Column = "REPLACEDBY", Length = 10), XmlAttribute("replacedBy")]
        public virtual string ReplacedBy
        {
            get { return this.replacedBy; }
            set { this.replacedBy = value; }
        }

        [Property(Column = "REPLACEMENTFOR", Length = 10), XmlAttribute("replacementFor")]
        public virtual string ReplacementFor
        {
            get { return this.replacementFor; }
            set { this.replacementFor = value; }
        }

        [Property(Column = "ISSUED"), XmlIgnore]
        public virtual DateTime Issued
        {
            get { return this.issued; }
            set { this.issued = value; }
        }

        [Property(Column = "DECLARATION"), XmlIgnore]
        public virtual DateTime Declaration
        {
            get { return this.declaration; }
            set { this.declaration = value; }
        }

        [Property(Column = "ISSUEEXPERT", Length = 100)]
        [XmlAttribute("issueExpert")]
        public virtual string IssueExpert
        {
            get { return this.issueExpert; }
            set { this.issueExpert = value; }
        }

        [Property(Column = "COMMENT", Length = 1000)]
        [XmlAttribute("comment")]
        public virtual string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        /// <summary>
        /// The same column is attached to the default criterion with LIKE_START and to the
        /// SenderList and SenderListOr expression names with LIKE.
        /// </summary>
        [Property(Column = "SENDER", Length = 720)]
        [CriterionElement(value = Condition.LIKE_START)]
        [CriterionElement(expressionName = "SenderList", value = Condition.LIKE)]
        [CriterionElement(expressionName = "SenderListOr", value = Condition.LIKE)]
        [XmlAttribute("sender")]
        public virtual string Sender
        {
            get { return this.sender; }
            set { this.sender = value; }
        }

        [Property(Column = "SENDERADDRESS", Length = 720)]
        [CriterionElement(value = Condition.LIKE_START)]
        [XmlAttribute("senderAddress")]
        public virtual string SenderAddress
        {
            get { return this.senderAddress; }
            set { this.senderAddress = value; }
        }

        [Property(Column = "DECLARATORFIO", Length = 200)]
        [XmlAttribute("declaratorFio")]
        public virtual string DeclaratorFio
        {
            get { return this.declaratorFio; }
            set { this.declaratorFio = value; }
        }

        /// <summary>
        /// This setter skips the Created and Modified logic, so a value assigned here stays until
        /// the next non-MinValue Modified. While Modified is still MinValue, the next Created
        /// assignment also replaces it.
        /// </summary>
        [CriterionElement(expressionName = "CreatedModifiedFrom", value = Condition.GE)]
        [CriterionElement(expressionName = "CreatedModifiedTo", value = Condition.LE)]
        [Property(Column = "CREATEDMODIFIED"), XmlIgnore]
        public virtual DateTime CreatedModified
        {
            get { return this.createdModified; }
            set { this.createdModified = value;}
        }

        /// <summary>
        /// Converts the numeric Status through ExtentionCertificateStatus.GetStatusByValue on every
        /// read; it is neither mapped nor serialized.
        /// </summary>
        [XmlIgnore]
        public CertificateStatus CertificateStatus
        {
            get
            {
                return ExtentionCertificateStatus.GetStatusByValue(this.Status);
            }
        }

        [XmlAttribute("created")]
        public string CreatedCert
        {
            get
            {
                // An unset Created, which is DateTime.MinValue, is written as an empty attribute
                // instead of a formatted default date.
                if (this.Created != DateTime.MinValue)
                    return this.Created.ToString("dd.MM.yyyy");
                else
                    return "";
            }
            set
            {
                this.createdCert = value;
            }
        }

        [XmlAttribute("modified")]
        public string ModifiedCert
        {
            get
            {
                // Uses the same MinValue rule as CreatedCert, so a certificate that was never
                // modified writes an empty modified attribute.
                if (this.Modified != DateTime.MinValue)
                    return this.Modified.ToString("dd.MM.yyyy");
                else
                    return "";
            }
            set
            {
                this.modifiedCert = value;
            }
        }

        [XmlAttribute("issued")]
        public string IssuedCert
        {
            get
            {
                // Unlike CreatedCert and ModifiedCert, this getter has no MinValue check, so an
                // unset Issued still produces a formatted date string.
                return this.Issued.ToString("dd.MM.yyyy");
            }
            set
            {
                this.issuedCert = value;
            }
        }

        [XmlAttribute("declaration")]
        public string DeclarationCert
        {
            get
            {
                // Formats Declaration the same way as IssuedCert, again with no check for an unset
                // value.
                return this.Declaration.ToString("dd.MM.yyyy");
            }
            set
            {
                this.declarationCert = value;
            }
        }

        [Property(Column = "SUPPORTINFO", Length = 1200)]
        [CriterionElement(value = Condition.LIKE_START)]
        [XmlAttribute("supportInfo")]
        public virtual string SupportInfo
        {
            get { return supportInfo; }
            set { supportInfo = value; }
        }
    }
}
