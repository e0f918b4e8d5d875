/*
 * Declares the operations on the package-type (Ecod) reference list. UpdateReference has the Arm
 * and ReferenceFileRecieveEventArgs shape that SynchronizationManager hands the received ecod file
 * to, and only when that file's version is newer.
 */
using System.Collections.Generic;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Package-type (Ecod) reference list.
    /// </summary>
    public interface ICodEManager
    {
        void InsertNewData(IList<Ecod> list);
        void UpdateReference(Arm arm, ReferenceFileRecieveEventArgs e);
        void ClearReference();
        bool IsElementByTitleExists(string title);
    }
}
