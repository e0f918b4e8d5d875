/*
 * Holds one certificate record that NHibernate persists through the attribute mappings and that
 * XmlSerializer reads and writes as a row element. Its items and expertises are child collections,
 * and the array properties CertItems and ExpertiseList copy them out for XML and rebuild the lists
 * on load. Eleven font-size values live together in the single comma-separated RenderingSetup
 * string, which each FSize property re-parses through MultiString on read and rewrites on write.
 * Clone produces an unsaved copy with its identity, audit and link fields reset and its children
 * re-cloned, and the string indexer validates two fields for data binding through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Xml.Serialization;
using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;
using JalvaTor.Framework.dao.hibernate;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Framework.util.enumeration;
using JalvaTor.Framework.model.impl;
using JalvaTor.Framework.util;

namespace JalvaTor.Brivaria_certificate.models {
    /// <summary>
    /// Lazy = false makes NHibernate load Certificate instances directly rather than as lazy
    /// proxies; XmlRoot names the element used when a certificate is serialized on its own.
    /// </summary>
    [Class(Table = "CERTIFICATE", NameType = typeof(Certificate), Lazy = false)]
    [XmlRoot("row")]
    public class Certificate : AbstractCertificate, IDataErrorInfo
    {

        /// <summary>
        /// Carries no NHibernate mapping attribute here; the parameterless constructor sets it to
        /// GOST unless the other constructor overrides it.
        /// </summary>
        private CertificateType certificateType;

        public CertificateType CertificateType
        {
            get { return certificateType; }
            set { certificateType = value; }
        }

        private string belmevelInfo;

        /// <summary>
        /// Stored in column TPPINFO, which the mapping declares with length 500, and written as the
        /// belmevelInfo XML attribute.
        /// </summary>
        [Property(Column = "TPPINFO", Length = 500)]
        [XmlAttribute("belmevelInfo")]
        public virtual string BelmevelInfo
        {
            get { return belmevelInfo; }
            set { belmevelInfo = value; }
        }

        /// <summary>
        /// Comma-separated key=value pairs for fSize1 to fSize11; the constructor seeds all eleven
        /// with 9, and the FSize properties read and rewrite this string through MlRenderingSetup.
        /// </summary>
        private string renderingSetup;

        [XmlIgnore]
        [Property(Column = "RENDERINGSETUP")]
        public virtual string RenderingSetup
        {
            get { return renderingSetup; }
            set { renderingSetup = value; }
        }

        private IList<CertificateItem> items = new List<CertificateItem>();

        /// <summary>
        /// Inverse = true makes NHibernate take the link from each CertificateItem's own
        /// Certificate reference, so each item must point back to this certificate, as Clone does;
        /// children load ordered by IDX, extra-lazy so a count need not load the whole bag, and
        /// items removed from the list are deleted as orphans.
        /// </summary>
        [XmlIgnore]
        [CriterionElement(expressionName = "CertificateItem.Title", value = Condition.LIKE)]
        [CriterionElement(expressionName = "CertificateItem.Title.Or", value = Condition.LIKE)]
        [Bag(Generic = true, Cascade = "all-delete-orphan", Inverse = true, Lazy = CollectionLazy.Extra, OrderBy = "IDX")]
        [Key(1, Column = "CERTIFICATE")]
        [OneToMany(2, ClassType = typeof(CertificateItem))]
        public IList<CertificateItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        public override string getDescription()
        {
            // Combines the reference number with the database id, for example ReferenceNo "A-12"
            // and Id 5 give "A-12(5)".
            return ReferenceNo + "(" + Id + ")";
        }

        private int armNumber;

        /// <summary>
        /// The getter reads Arm.Idx rather than the backing field, so Arm must be set before this
        /// is read or serialized.
        /// </summary>
        [XmlAttribute("armNumber")]
        public int ArmNumber
        {
            get { return Arm.Idx; }
            set { armNumber = value; }
        }

        /// <summary>
        /// XmlSerializer works with this array instead of the IList: reading returns a snapshot, so
        /// editing the array does not change items; a null on load leaves the current list as it
        /// is, otherwise the list is replaced by a copy of the array.
        /// </summary>
        [XmlArray("uGoodsList")]
        [XmlArrayItem("commodity")]
        public CertificateItem[] CertItems
        {
            get
            {
                CertificateItem[] being = items.ToArray();
                return being;
            }
            set
            {
                if (value != null)
                {
                    items = new List<CertificateItem>(value);
                }
            }
        }

        private MultiString mlRenderingSetup;
        
        [XmlIgnore]
        public MultiString MlRenderingSetup
        {
            get
            {
                // A fresh MultiString is built from renderingSetup on every read, so it always
                // reflects the current string and a value assigned through the setter is replaced
                // at the next read.
                mlRenderingSetup = new MultiString(renderingSetup, ",");
                return mlRenderingSetup;
            }
            set { mlRenderingSetup = value; }
        }

        public Certificate()
        {
            // New certificates start as GOST in PROJECT status with every font size at 9.
            certificateType = CertificateType.GOST;
            this.Status = (int)CertificateStatus.PROJECT;

            this.renderingSetup = "fSize1=9, fSize2=9, fSize3=9, fSize4=9, fSize5=9, fSize6=9, fSize7=9, fSize8=9, fSize9=9, fSize10=9, fSize11=9";
        }

        public Certificate(CertificateType certificateType) : this()
        {
            // Chaining to this() applies the defaults first, including the rendering setup, before
            // the given type replaces GOST.
            this.certificateType = certificateType;
        }

        private string fSize1;

        [XmlAttribute("fSize1")]
        public string FSize1
        {
            // Each FSize property maps to the same-numbered key in renderingSetup, for example
            // FSize1 reads the fSize1 entry parsed from the current string.
            get { return MlRenderingSetup.GetStringValueByKey("fSize1"); }
            set
            {
                fSize1 = value;
                // The text returned by SetStringValueByKey becomes the new renderingSetup; because
                // the getter re-parses that string, this assignment is what makes the change
                // visible and what gets stored in the RENDERINGSETUP column.
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize1", value);
            }
        }

        private string fSize2;

        [XmlAttribute("fSize2")]
        public string FSize2
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize2"); }
            set
            {
                fSize2 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize2", value);
            }
        }

        private string fSize3;

        [XmlAttribute("fSize3")]
        public string FSize3
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize3"); }
            set
            {
                fSize3 = value;
                // For example, setting FSize3 to "10" rewrites only the fSize3 pair, and the next
                // read of FSize3 parses "10" back from the updated string.
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize3", value);
            }
        }

        private string fSize4;

        [XmlAttribute("fSize4")]
        public string FSize4
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize4"); }
            set
            {
                fSize4 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize4", value);
            }
        }

        private string fSize5;

        [XmlAttribute("fSize5")]
        public string FSize5
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize5"); }
            set
            {
                fSize5 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize5", value);
            }
        }

        private string fSize6;

        [XmlAttribute("fSize6")]
        public string FSize6
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize6"); }
            set
            {
                fSize6 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize6", value);
            }
        }

        private string fSize7;

        [XmlAttribute("fSize7")]
        public string FSize7
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize7"); }
            set
            {
                fSize7 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize7", value);
            }
        }

        private string fSize8;

        [XmlAttribute("fSize8")]
        public string FSize8
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize8"); }
            set
            {
                fSize8 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize8", value);
            }
        }

        private string fSize9;

        [XmlAttribute("fSize9")]
        public string FSize9
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize9"); }
            set
            {
                fSize9 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize9", value);
            }
        }

        private string fSize10;

        [XmlAttribute("fSize10")]
        public string FSize10
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize10"); }
            set
            {
                fSize10 = value;
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize10", value);
            }
        }

        private string fSize11;

        [XmlAttribute("fSize11")]
        public string FSize11
        {
            get { return MlRenderingSetup.GetStringValueByKey("fSize11"); }
            set
            {
                fSize11 = value;
                // As with the other ten, the new size lands only in renderingSetup, which is the
                // mapped column, so it persists with the certificate.
                renderingSetup = MlRenderingSetup.SetStringValueByKey("fSize11", value);
            }
        }

        private uint sync;

        [XmlIgnore]
        [Property(Column = "SYNC")]	
        [CriterionElement(value = default(Condition))]
        public virtual uint Sync
        {
            get { return this.sync; }
            set { this.sync = value; }
        }

        private string certificateVersion;

        /// <summary>
        /// Written to XML under the attribute name timestamp although the column is
        /// CERTIFICATEVERSION; Clone clears it to null.
        /// </summary>
        [CriterionElement(value = Condition.EQ)]
        [Property(Column = "CERTIFICATEVERSION")]
        [XmlAttribute("timestamp")]
        public virtual string CertificateVersion
        {
            get { return certificateVersion; }
            set { certificateVersion = value; }
        }

        /// <summary>
        /// A plain field with no mapping attribute, so NHibernate does not store it, and XmlIgnore
        /// keeps it out of XML.
        /// </summary>
        [XmlIgnore]
        public string ExcelImportResult;

        private string history;

        /// <summary>
        /// Clone sets this to an empty string rather than null.
        /// </summary>
        [XmlIgnore]
        [Property(Column = "HISTORY")]
        public virtual string History
        {
            get { return history; }
            set { history = value; }
        }

        private IList<Expertise> expertises = new List<Expertise>();

        /// <summary>
        /// Unlike Items this bag is not inverse, so NHibernate sets the CERTIFICATE key from the
        /// collection side; it is still ordered by IDX, extra-lazy, and deletes removed orphans.
        /// </summary>
        [XmlIgnore]
        [Key(1, Column = "CERTIFICATE")]
        [OneToMany(2, ClassType = typeof(Expertise))]
        [Bag(Generic = true, Cascade = "all-delete-orphan", Lazy = CollectionLazy.Extra, OrderBy = "IDX")]
        public IList<Expertise> Expertises
        {
            get { return expertises; }
            set { expertises = value; }
        }

        public void AddExpertise(Expertise expertise)
        {
            // The back-reference is set before adding so both sides point at each other; expertise
            // must not be null.
            expertise.Certificate = this;
            expertises.Add(expertise);
        }

        /// <summary>
        /// Same snapshot-and-replace pattern as CertItems: reads copy the list, a null on load is
        /// ignored, and any other array replaces the list.
        /// </summary>
        [XmlArray("expertiseList")]
        [XmlArrayItem("expertise")]
        public Expertise[] ExpertiseList
        {
            get
            {
                Expertise[] being = expertises.ToArray();
                return being;
            }

            set
            {
                if (value != null)
                {
                    expertises = new List<Expertise>(value);
                }
            }
        }

        [XmlIgnore]
        public string ExpertiseString
        {
            get
            {
                string exps = "";
                string sep = "";
                string sp;
                foreach (Expertise e in expertises)
                {
                    // The first line puts twelve spaces between date and number, while later lines
                    // use a № sign padded with four spaces on each side.
                    sp = sep == "" ? "            " : "    №    ";
                    // A null Edate contributes an empty date, so an undated expertise numbered 7
                    // on the first line renders as twelve spaces followed by 7.
                    exps = exps + sep + (e.Edate != null ?
                        e.Edate.Value.ToString("dd.MM.yyyy") : "")+sp + e.Enumber;
                    // The separator is set only after the first pass, so lines are joined by
                    // newlines with none leading or trailing; an empty list yields an empty
                    // string.
                    sep = "\n";
                }
                return exps;
            }
        }
        /// <summary>
        /// отличие от ExpertiseString - вместо пробелов сразу знак табуляции стоит
        /// </summary>
        [XmlIgnore]
        public string ExpertiseStringForBlank
        {
            get
            {
                string exps = "";
                string sep = "";
                string sp;
                foreach (Expertise e in expertises)
                {
                    // Every line, including the first, uses a single tab between date and number,
                    // with newlines between entries as in ExpertiseString.
                    sp = "\t";
                    exps = exps + sep + (e.Edate != null ?
                        e.Edate.Value.ToString("dd.MM.yyyy") : "") + sp + e.Enumber;
                    sep = "\n";
                }
                return exps;
            }
        }


        /// <summary>
        /// Read-only mirror of SupportInfo, kept out of XML.
        /// </summary>
        [XmlIgnore]
        public string SupportInfoString
        {
            get
            {
                return SupportInfo;
            }
        }
        
        /// <summary>
        /// Duplicates certificate.
        /// </summary>
        /// <returns>Makes deep copy of the certificate</returns>
        public override AbstractModel Clone()
        {
            // base.Clone supplies the copied field values, and the steps below reset what must not
            // carry over to an unsaved copy.
            Certificate clone = (Certificate)base.Clone();
            // Id 0 lets the copy be saved as a new row.
            clone.Id = 0;
            Type type = clone.GetType();
            // Modified is cleared by looking up the public property of that name and setting it to
            // null.
            PropertyInfo info = type.GetProperty("Modified");
            info.SetValue(clone, null, null);
            clone.ModificationComment = null;
            clone.ModifierExpert = null;
            // Fresh lists are assigned before the loops, so the copies added below go into lists
            // owned by the clone alone.
            clone.Items = new List<CertificateItem>();
            // Duplicate and replacement links are cleared so the copy starts unrelated to other
            // certificates.
            clone.DuplicateFor = null;
            clone.HasDuplicate = null;
            clone.ReplacedBy = null;
            clone.ReplacementFor = null;
            clone.Sync = 0;
            clone.CertificateVersion = null;
            clone.History = string.Empty;
            clone.Expertises = new List<Expertise>();

            CertificateItem cloneCertItem;
            // The loops read this certificate's own collections; each child clone is pointed at
            // the new certificate before being added, which the inverse Items mapping needs in
            // order to store the link.
            foreach (CertificateItem item in Items)
            {
                cloneCertItem = item.Clone();
                cloneCertItem.Certificate = clone;
                clone.Items.Add(cloneCertItem);
            }

            Expertise cloneExpertise;
            foreach (Expertise exp in Expertises)
            {
                cloneExpertise = exp.Clone();
                cloneExpertise.Certificate = clone;
                clone.Expertises.Add(cloneExpertise);
            }

            return clone;
        }

        private string _lastError = "";

        [XmlIgnore]
        public string this[string columnName]
        {
            get
            {
                this._lastError = "";
                switch (columnName)
                {
                    case "DeclaratorFio":
                        // Fails on null, empty or more than 200 characters; for example, a
                        // 201-character name sets the message, while exactly 200 passes.
                        if (string.IsNullOrEmpty(this.DeclaratorFio) || this.DeclaratorFio.Length > 200)
                        {
                            this._lastError = "Ф.И.О. заявителя обязательное поле, не должно превышать 200 знаков.";
                        }
                        break;
                    case "Expert":
                        // Same rule for Expert, with a 100-character limit.
                        if (string.IsNullOrEmpty(this.Expert) || this.Expert.Length > 100)
                        {
                            this._lastError = "Ф.И.О. эксперта обязательное поле, не должно превышать 100 знаков.";
                        }
                        break;
                }
                return _lastError;
            }
        }

        /// <summary>
        /// Returns whatever the last indexer call left, not a summary of all fields, and stays
        /// empty until a check fails.
        /// </summary>
        [XmlIgnore]
        public string Error { get { return _lastError; } }

    }
}
