/*
 * Supplies the generic list action with new Goods instances and the shared GoodsManager. It adds
 * insertion of a single title and a full clear of the goods table.
 */
using JalvaTor.Framework.action;
using JalvaTor.Framework.manager;
using JalvaTor.Brivaria_certificate.manager;
using System;
using JalvaTor.Framework.exception;
using JalvaTor.Brivaria_certificate.util.exception;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.action
{
    public class GoodsListAction : AbstractModelListAction<Goods>
    {
        public override Goods getNewModel()
        {
            return new Goods();
        }

        protected override IModelManager<Goods> getModelManager()
        {
            return GoodsManager.Instance;
        }

        /// <summary>
        /// Rejects a title that already exists, then saves a new Goods. The duplicate case and the
        /// success case are both reported by throwing AppAddNewReferenceElement with different
        /// resource keys, so callers must catch it to learn the outcome.
        /// </summary>
        public void InsertNew(string value)
        {
            IGoodsManager manager = GoodsManager.Instance;
            if (manager.IsElementByTitleExists(value))
            {
                throw new AppAddNewReferenceElement("reference_element_exists");
            }
            model = new Goods(value);
            try
            {
                createModel();
            }
            catch (AppException e)
            {
                // An AppException passes through as is; any other failure is wrapped under the key
                // error_create_good.
                throw e;
            }
            catch (Exception e)
            {
                throw new AppException("error_create_good", e);
            }
            throw new AppAddNewReferenceElement("reference_element_added");
        }

        public void Clear()
        {
            IGoodsManager manager = new GoodsManager();
            manager.Clear();
        }
    }
}
