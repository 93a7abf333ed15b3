// The schedule record of the local store: the fields the store keys it by.
namespace VellaLix.Service.Types
{
    public class DBScheduleInfo
    {
        public string id = string.Empty;
        /// <summary>
        /// The week the schedule falls in, as the caller of dbGetScheduleInfoList names it.
        /// </summary>
        public string yearWeek = string.Empty;
    }
}
