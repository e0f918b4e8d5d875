/*
 * Adds and clears contragent reference entries on top of the generic model-list action, which gets
 * fresh models and the shared manager from the two overrides. InsertNew checks the title for
 * duplicates through the manager before it builds and saves the model.
 */
using System;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.exception;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Framework.action;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;

namespace JalvaTor.Brivaria_certificate.action
{
	public class ContragentListAction : AbstractModelListAction<Contragent>
	{
		public override Contragent getNewModel() {
			return new Contragent();
		}

		protected override IModelManager<Contragent> getModelManager() {
			return ContragentManager.Instance;
		}


        /// <summary>
        /// Both outcomes end in an exception. A duplicate title throws with the key
        /// reference_element_exists. A successful create throws the same type with the key
        /// reference_element_added, so callers read the result from the message key.
        /// </summary>
        public void InsertNew(string title, string address)
        {
            IContragentManager manager = ContragentManager.Instance;

            bool isContragentExist = manager.IsElementByTitleExists(title);

            if (isContragentExist)
                throw new AppAddNewReferenceElement("reference_element_exists");
            
            model = new Contragent()
            {
                Title = title,
                Address = address
            };

            try
            {
                createModel();
            }
            catch (AppException appEx)
            {
                throw appEx;
            }
            catch (Exception ex)
            {
                throw new AppException("error_create_contragent", ex);
            }

            throw new AppAddNewReferenceElement("reference_element_added");
        }


        public void Clear()
        {
            IContragentManager manager = new ContragentManager();

            manager.Clear();
        }
	}
}
