/*
 * Returns alarm log rows for one company and machine as a JSON array, oldest first, through
 * B_Base.Query.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 报警日志（由称重机写入）；空的条件不过滤，时间两端都含
    /// </summary>
    public class B_Alarm : B_Base
    {
        public string GetAlarmLog(AlarmLogSearchModel search)
        {
            // A null or empty group or time bound makes its test true, so that condition drops
            // out.
            return Query("SELECT AlarmGroup AS alarmGroup, AlarmCode AS alarmCode, AlarmText AS alarmText, AlarmTime AS alarmTime"
                + " FROM AlarmLog WHERE Corp = @Corp AND MachineID = @MachineID"
                + " AND (IFNULL(@AlarmGroup, '') = '' OR AlarmGroup = @AlarmGroup)"
                + " AND (IFNULL(@AlarmTimeFrom, '') = '' OR AlarmTime >= @AlarmTimeFrom)"
                + " AND (IFNULL(@AlarmTimeTo, '') = '' OR AlarmTime <= @AlarmTimeTo)"
                + " ORDER BY AlarmTime",
                search);
        }
    }
}
