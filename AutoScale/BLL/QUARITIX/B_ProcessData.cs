/*
 * Returns process data for one batch of one company and machine as a JSON array ordered by record
 * time. The work order filter is optional but the batch always applies, so OrderBatch 0 matches
 * only batch 0.
 */
using AutoScale.Model;

namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 过程数据（由称重机写入）：一个批次的记录；工单号为空时不过滤
    /// </summary>
    public class B_ProcessData : B_Base
    {
        public string GetProcessData(ProcessDataSearchModel search)
        {
            return Query("SELECT WorkOrderNo AS workOrderNo, Batch AS batch, ParamName AS paramName, ParamValue AS paramValue, RecordTime AS recordTime"
                + " FROM ProcessData WHERE Corp = @Corp AND MachineID = @MachineID AND Batch = @OrderBatch"
                + " AND (IFNULL(@WorkOrderNo, '') = '' OR WorkOrderNo = @WorkOrderNo)"
                + " ORDER BY RecordTime",
                search);
        }
    }
}
