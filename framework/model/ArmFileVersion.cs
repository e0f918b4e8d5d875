/*
 * Maps the ARM_FILE_VERSION table. Each row holds one workstation, one reference file name and the
 * version number applied for that file. ArmFileVersionManager looks rows up by the arm and name
 * pair.
 */
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// The version of a reference file (by name) that the workstation has applied.
    /// </summary>
    [Class(Table = "ARM_FILE_VERSION", NameType = typeof(ArmFileVersion), Lazy = false)]
    public class ArmFileVersion : AbstractModel
    {
        private int id;
        private Arm arm;
        private string fileName;
        private int version;

        /// <summary>
        /// IDs come from NHibernate's increment generator, which counts up in memory from the
        /// table's highest ID.
        /// </summary>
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
        /// The version is an integer, so versions compare numerically, and a new record starts at
        /// 0.
        /// </summary>
        [Property(0, Column = "VERSION")]
        public virtual int Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
