using System.Collections.Generic;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public interface IUserProfileManager
    {
        /// <summary>
        /// The users of the workstation, by login.
        /// </summary>
        IList<UserProfile> GetUserListByArm(Arm arm);
    }
}
