using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// The workstation, registered from its key file. Its settings are not mapped here: they are
    /// loaded and saved through ArmManager.
    /// </summary>
    [Class(Table = "ARM", NameType = typeof(Arm), Lazy = false)]
    public class Arm : AbstractModel
    {
        private int id;
        private int idx;
        private string version;
        private Belmevel belmevel;
        private ArmIcod armIcod;
        private ArmSettings armSettings;

        [Id(0, TypeType = typeof(int), Column = "ID", Name = "Id")]
        [Generator(1, Class = "increment")]
        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The workstation number from the key file.
        /// </summary>
        [Property(0, Column = "IDX")]
        public virtual int Idx
        {
            get { return idx; }
            set { idx = value; }
        }

        [Property(0, Column = "VERSION")]
        public virtual string Version
        {
            get { return version; }
            set { version = value; }
        }

        [ManyToOne(ClassType = typeof(Belmevel), Column = "BELMEVEL", NotNull = true)]
        public virtual Belmevel Belmevel
        {
            get { return belmevel; }
            set { belmevel = value; }
        }

        /// <summary>
        /// The key file recorded last (StarterManager.AddNewIcod).
        /// </summary>
        [ManyToOne(ClassType = typeof(ArmIcod), Column = "ARMICOD")]
        public virtual ArmIcod ArmIcod
        {
            get { return armIcod; }
            set { armIcod = value; }
        }

        /// <summary>
        /// Null until ArmManager.LoadArmSettings has run.
        /// </summary>
        public virtual ArmSettings ArmSettings
        {
            get { return armSettings; }
            set { armSettings = value; }
        }
    }
}
