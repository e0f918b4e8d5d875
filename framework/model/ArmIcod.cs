/*
 * Maps the ARM_ICOD table, which records a key file read for the workstation.
 * StarterManager.AddNewIcod builds a record from a deserialized key file, and the Arm then links
 * back to it. The column properties pass straight through to the icodInfo object. NHibernate
 * therefore fills that object when it loads a row and reads from it when it saves.
 */
using System;
using NHibernate.Mapping.Attributes;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// A key file recorded for the workstation: where it was read from and what it held. The
    /// mapped columns read and write the fields of IcodInfo.
    /// </summary>
    [Class(Table = "ARM_ICOD", NameType = typeof(ArmIcod), Lazy = false)]
    public class ArmIcod : AbstractModel
    {
        private int id;
        private Arm arm;
        private string fileName;
        /// <summary>
        /// This starts as an empty object so NHibernate can set the column properties on a freshly
        /// built instance before any IcodInfo is assigned.
        /// </summary>
        private IcodInfo icodInfo = new IcodInfo();

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        [ManyToOne(ClassType = typeof(Arm), Column = "ARM", NotNull = true)]
        public virtual Arm Arm
        {
            get { return arm; }
            set { arm = value; }
        }

        [Property(0, Column = "FILENAME")]
        public virtual string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// This property is not mapped itself. Assigning another object changes all five column
        /// values together, and the value must not be null because the properties below read
        /// through it.
        /// </summary>
        public virtual IcodInfo IcodInfo
        {
            get { return icodInfo; }
            set { icodInfo = value; }
        }

        [Property(0, Column = "SERTTYPE")]
        public virtual string SertType
        {
            get { return icodInfo.sertType; }
            set { icodInfo.sertType = value; }
        }

        [Property(0, Column = "BELMEVELNR")]
        public virtual int BelmevelNr
        {
            get { return icodInfo.belmevelNr; }
            set { icodInfo.belmevelNr = value; }
        }

        [Property(0, Column = "BELMEVELNAME")]
        public virtual string BelmevelName
        {
            get { return icodInfo.belmevelName; }
            set { icodInfo.belmevelName = value; }
        }

        [Property(0, Column = "ARMNR")]
        public virtual int ArmNr
        {
            get { return icodInfo.armNr; }
            set { icodInfo.armNr = value; }
        }

        [Property(0, Column = "KEYEXPIRATION")]
        public virtual DateTime KeyExpiration
        {
            get { return icodInfo.keyExpiration; }
            set { icodInfo.keyExpiration = value; }
        }
    }
}
