/*
 * Mirrors ICodEManager for Fcod rows; SynchronizationManager hands UpdateReference the received
 * fcod file.
 */
using System.Collections.Generic;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Service-mark and criteria (Fcod) reference list.
    /// </summary>
    public interface ICodFManager
    {
        void InsertNewData(IList<Fcod> list);
        void UpdateReference(Arm arm, ReferenceFileRecieveEventArgs e);
        void ClearReference();
        /// <summary>
        /// The type narrows the title match to one kind of Fcod row.
        /// </summary>
        bool IsElementByTitleExists(string title, uint type);
    }
}
