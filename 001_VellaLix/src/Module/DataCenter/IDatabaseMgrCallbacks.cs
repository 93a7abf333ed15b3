// The callbacks of the local store: the answers of its four list reads.
using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    public interface IDatabaseMgrCallbacks
    {
        void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList);
        void onDBGetLoginUserResult(DBLoginUserInfo userInfo);
        void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList);
        void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList);
    }
}
