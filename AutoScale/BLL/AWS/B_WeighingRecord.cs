/*
 * Returns weighing records for one company and machine as a JSON array in time order. Work order,
 * formula and time range are optional filters.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 称重记录（由称重机写入）；空的条件不过滤，时间两端都含
    /// </summary>
    public class B_WeighingRecord : B_Base
    {
        public string GetWeighingRecord(WeighingRecordSearchModel search)
        {
            // Both bounds use >= and <=, so a record stamped exactly at either bound is returned.
            // A null or empty filter is skipped.
            return Query("SELECT WorkOrderNo AS workOrderNo, FormulaCode AS formulaCode, Batch AS batch, MaterialNo AS materialNo, Barcode AS barcode,"
                + " SetWeight AS setWeight, ActualWeight AS actualWeight, WeighTime AS weighTime"
                + " FROM WeighingRecord WHERE Corp = @Corp AND MachineID = @MachineID"
                + " AND (IFNULL(@WorkOrderNo, '') = '' OR WorkOrderNo = @WorkOrderNo)"
                + " AND (IFNULL(@FormulaCode, '') = '' OR FormulaCode = @FormulaCode)"
                + " AND (IFNULL(@WeighTimeFrom, '') = '' OR WeighTime >= @WeighTimeFrom)"
                + " AND (IFNULL(@WeighTimeTo, '') = '' OR WeighTime <= @WeighTimeTo)"
                + " ORDER BY WeighTime",
                search);
        }
    }
}
