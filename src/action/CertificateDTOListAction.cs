/*
 * Serves a paged, filterable list of certificate summaries, built on the framework's generic list
 * action and backed by CertificateDTOManager. The constructor sets the default sort and
 * setDefaultExpressions fills the default filter values; updateList then adds the current arm and
 * picks one of two query paths. GetRelatedCertificates swaps the held list for another query's
 * result, and GetItems loads a full certificate to reach its items.
 */
using System.Collections.Generic;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.action;
using JalvaTor.Framework.manager;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Framework.util;
using JalvaTor.Framework.service;
using JalvaTor.Framework.exception;

namespace JalvaTor.Brivaria_certificate.action
{
    public class CertificateDTOListAction : AbstractModelListAction<CertificateDTO>
    {
        public override CertificateDTO getNewModel()
        {
            return new CertificateDTO();
        }
        protected override IModelManager<CertificateDTO> getModelManager()
        {
            return CertificateDTOManager.Instance;
        }

        public CertificateDTOListAction()
        {
            // Newest first: rows are ordered by the CreatedModified field, descending.
            setSort("CreatedModified", true, true, JalvaTor.Framework.util.SortField.Order.DESC);
        }

        protected override void setDefaultExpressions()
        {
            base.setDefaultExpressions();
            // The default range runs from the start of the day three years ago to the end of the
            // last day of the current quarter.
            getExpression("CreatedFrom").ExpValue = DateUtil.BeginOfDay(DateUtil.Get3YearsAgo());
            getExpression("CreatedTo").ExpValue = DateUtil.EndOfDay(DateUtil.GetEndOfCurrentQuarter());
            if (GlobalContextService.GetCurrentArm() != null)
            {
                // The reference number filter is an underscore, the arm's Belmevel index padded to
                // three digits, then a percent sign; for example Idx 7 gives "_007%".
                getExpression("ReferenceNo").ExpValue = "_" + GlobalContextService.GetCurrentArm().Belmevel.Idx.ToString("000") + "%";
            }
        }

        protected override IList<CertificateDTO> updateList()
        {
            var currentArm = GlobalContextService.GetCurrentArm();
            if (currentArm != null)
            {
                getExpression("Arm").ExpValue = currentArm;
            }
            var certitemTitleExp = (System.Collections.IList)getExpression("CertificateItem.Title").ExpValue;
            var senderListExp = (System.Collections.IList)getExpression("SenderList").ExpValue;
            // A non-empty item title list or sender list sends the query through GetListForSearch;
            // the returned scroller is kept so paging continues from it.
            if ((certitemTitleExp != null && certitemTitleExp.Count > 0) ||
                (senderListExp != null && senderListExp.Count > 0))
            {
                scroller = CertificateDTOManager.Instance.GetListForSearch(scroller, expressions, sortFields);
                this.list = scroller.RetList;
                return this.list;
            }
            else
            {
                return base.updateList();
            }
        }

        public void GetRelatedCertificates(CertificateDTO certificate)
        {
            // Replaces the current list directly, without going through updateList or the filter
            // expressions.
            this.list = CertificateDTOManager.Instance.GetRelatedCertificates(certificate);
        }

        public IList<CertificateItem> GetItems(CertificateDTO certificateDto)
        {
            var retList = new List<CertificateItem>();
            // The DTO only carries the Id, so the full certificate is loaded to reach its items;
            // an unknown Id yields an empty list.
            var cert = CertificateManager.Instance.findModelById(certificateDto.Id);
            if (cert == null) return retList;
            return cert.Items;
        }
    }
}
