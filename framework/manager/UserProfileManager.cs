/*
 * Lists the user profiles registered for one workstation through the shared NHibernate session.
 */
using System;
using System.Collections.Generic;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager
{
    public class UserProfileManager : OrmModelManager<UserProfile>, IUserProfileManager
    {
        public override Type getModelClass()
        {
            return typeof(UserProfile);
        }

        public IList<UserProfile> GetUserListByArm(Arm arm)
        {
            // A workstation with no users gives an empty list, not null.
            return SessionManager.GetSession()
                .CreateQuery("from UserProfile u where u.Arm = :arm order by u.Login")
                .SetParameter("arm", arm).List<UserProfile>();
        }
    }
}
