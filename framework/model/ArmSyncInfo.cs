/*
 * Maps one row of ARM_SYNC_INFO through NHibernate attributes and belongs to exactly one
 * workstation through the Arm reference. The class only holds values, and whatever performs a
 * synchronization fills them in. Until they are set, LastChangeId reads 0 and SyncDate reads
 * DateTime.MinValue.
 */
using System;
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// One synchronization of the workstation with the central office: the change number the
    /// office answered with, and when.
    /// </summary>
    [Class(Table = "ARM_SYNC_INFO", NameType = typeof(ArmSyncInfo), Lazy = false)]
    public class ArmSyncInfo : AbstractModel
    {
        private int id;
        private Arm arm;
        private int lastChangeId;
        private DateTime syncDate;

        /// <summary>
        /// NHibernate's increment generator assigns the key by counting up from the table's highest
        /// ID.
        /// </summary>
        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The column is mapped not-null, so every row must have an Arm set before it is saved.
        /// </summary>
        [ManyToOne(ClassType = typeof(Arm), Column = "ARM", NotNull = true)]
        public virtual Arm Arm
        {
            get { return arm; }
            set { arm = value; }
        }

        [Property(0, Column = "LASTCHANGEID")]
        public virtual int LastChangeId
        {
            get { return lastChangeId; }
            set { lastChangeId = value; }
        }

        [Property(0, Column = "SYNCDATE")]
        public virtual DateTime SyncDate
        {
            get { return syncDate; }
            set { syncDate = value; }
        }
    }
}
