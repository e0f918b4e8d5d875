/*
 * Provides one shared data manager for CertificateSearch records and a lookup by key inside a
 * session the caller supplies. The manager class extends the generic OrmModelManager with
 * CertificateSearch as its model type. getModelClass returns that type, and the lookup uses it to
 * find the key type.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using NHibernate;
using NHibernate.Criterion;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.hibernate;
using JalvaTor.Framework.util.logging;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.manager
{
    public class CertificateSearchManager : OrmModelManager<CertificateSearch>, ICertificateSearchManager
    {
        //Singleton
        public static CertificateSearchManager Instance
        {
            get
            {
                // The instance is created once by the type initialization of Nested, so every read
                // of Instance returns the same manager object.
                return Nested.CertificateSearchManager;
            }
        }

        public override Type getModelClass()
        {
            return typeof(CertificateSearch);
        }

        /// <summary>
        /// Поиск модели по ID
        /// </summary>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <returns>Модель по указанному ID</returns>
        public CertificateSearch FindModelByIdInSession(ISession session, Object id)
        {
            // Приводим id к нужному типу так как реальный может отличаться
            Object id_norm = Convert.ChangeType(id, getModelClass().GetProperty("Id").PropertyType);

            // NHibernate's Get returns null when no row has this key. The key was first converted
            // to the type of the Id property, so a long 5 becomes an int 5 if Id is an int.
            CertificateSearch model = session.Get<CertificateSearch>(id_norm);
            return model;
        }

        class Nested
        {
            internal static readonly CertificateSearchManager CertificateSearchManager = new CertificateSearchManager();
        }
    }
}
