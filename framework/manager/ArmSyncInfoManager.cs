using System;
using JalvaTor.Framework.model;

namespace JalvaTor.Framework.manager {

    public class ArmSyncInfoManager : OrmModelManager<ArmSyncInfo> {

        public override Type getModelClass() {
            return typeof(ArmSyncInfo);
        }

        /// <summary>
        /// The arm's newest sync record (the highest id), or null when the arm has never synced.
        /// </summary>
        public ArmSyncInfo GetLastArmSyncInfo(Arm arm) {
            return SessionManager.GetSession()
                    .CreateQuery("from ArmSyncInfo s where s.Arm = :arm order by s.Id desc")
                    .SetParameter("arm", arm)
                    .SetMaxResults(1)
                    .UniqueResult<ArmSyncInfo>();
        }
    }
}
