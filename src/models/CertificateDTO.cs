using System;
using System.Collections.Generic;
using NHibernate.Mapping.Attributes;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.attribute;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Read view of the CERTIFICATE table for the certificate list and the statistics, without
    /// items. It adds the search keys that the list and the statistics read and that the shared
    /// base does not declare: Arm, the item titles and the issue-date range.
    /// </summary>
    [Class(Table = "CERTIFICATE", NameType = typeof(CertificateDTO), Lazy = false)]
    public class CertificateDTO : AbstractCertificate
    {
        [CriterionElement(value = Condition.EQUALS)]
        [ManyToOne(ClassType = typeof(Arm), Column = "ARM", NotNull = true)]
        public override Arm Arm
        {
            get { return base.Arm; }
            set { base.Arm = value; }
        }

        [CriterionElement(expressionName = "IssuedFrom", value = Condition.GE)]
        [CriterionElement(expressionName = "IssuedTo", value = Condition.LE)]
        [Property(Column = "ISSUED")]
        public override DateTime Issued
        {
            get { return base.Issued; }
            set { base.Issued = value; }
        }

        /// <summary>
        /// Not stored: the titles are matched against certificate_search by the manager.
        /// </summary>
        [CriterionElement(expressionName = "CertificateItem.Title", value = Condition.LIKE)]
        [CriterionElement(expressionName = "CertificateItem.Title.Or", value = Condition.LIKE)]
        public IList<string> ItemTitles { get; set; }
    }
}
