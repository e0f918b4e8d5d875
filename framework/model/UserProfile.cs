/*
 * Maps one row of USER_PROFILE through NHibernate attributes, and each row belongs to one Arm.
 * FrmLogin lists users by that Arm and shows their Login in its drop-down.
 */
using NHibernate.Mapping.Attributes;

namespace JalvaTor.Framework.model
{
    /// <summary>
    /// A user of the workstation, who signs in with a login and password.
    /// </summary>
    [Class(Table = "USER_PROFILE", NameType = typeof(UserProfile), Lazy = false)]
    public class UserProfile : AbstractModel
    {
        private int id;
        private Arm arm;
        private string login;
        private string password;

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

        [Property(0, Column = "LOGIN")]
        public virtual string Login
        {
            get { return login; }
            set { login = value; }
        }

        /// <summary>
        /// Holds the text as entered. FrmLogin checks a sign-in by plain string equality with this
        /// value, so the match is case-sensitive.
        /// </summary>
        [Property(0, Column = "PASSWORD")]
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
