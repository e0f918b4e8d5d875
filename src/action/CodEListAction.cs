/*
 * Lists and adds Ecod reference elements through the shared CodEManager instance. InsertNew checks
 * for a duplicate title, sets the inherited model and calls createModel. It reports both the
 * duplicate and the success outcomes as AppAddNewReferenceElement exceptions, so callers must
 * catch them.
 */
using System;


using NHibernate;
using NHibernate.Criterion;

using JalvaTor.Framework.action;
using JalvaTor.Framework.manager;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Framework.exception;

using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.exception;
using System.Security.Cryptography;
using JalvaTor.Framework.service;



namespace JalvaTor.Brivaria_certificate.action
{
    public class CodEListAction : AbstractModelListAction<Ecod>
    {
        public override Ecod getNewModel()
        {
            return new Ecod();
        }

        protected override IModelManager<Ecod> getModelManager()
        {
            return (IModelManager<Ecod>)CodEManager.Instance;
        }

        public void InsertNew(string value)
        {
            ICodEManager _codEManager = CodEManager.Instance;

            // A duplicate title stops the insert before any model is built.
            if (_codEManager.IsElementByTitleExists(value))
            {
            
                throw new AppAddNewReferenceElement("reference_element_exists");

            }

            // createModel works on the inherited model field, so it must be set first.
            model = new Ecod(value);

            try
            {
                createModel();
            }
            catch (AppException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new AppException("error_create_ecod", ex);
            }

            // Success is also signalled by an exception, so this method never returns normally.
            throw new AppAddNewReferenceElement("reference_element_added");
        }

        public void Clear()
        {
            ICodEManager codEManager = new CodEManager();
            codEManager.ClearReference();
        }


    }
}
