/*
 * Totals ActualWeight per work order and material for one company and machine. Results come back
 * as a JSON array ordered by work order, then material.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 物料消耗：每个工单每种物料的实际重量合计，日期两端都含
    /// </summary>
    public class B_MaterialConsumption : B_Base
    {
        public string GetMaterialConsumption(MaterialConsumptionSearchModel search)
        {
            // substr(WeighTime, 1, 10) keeps the date part, so the bounds cover whole days. With
            // 2026-09-01 to 2026-09-02, 2026-09-02 23:59:59 counts and 2026-09-03 00:00:00 does
            // not.
            return Query("SELECT WorkOrderNo AS workOrderNo, MaterialNo AS materialNo, SUM(ActualWeight) AS consumption"
                + " FROM WeighingRecord WHERE Corp = @Corp AND MachineID = @MachineID"
                + " AND (IFNULL(@WorkOrderNo, '') = '' OR WorkOrderNo = @WorkOrderNo)"
                + " AND (IFNULL(@MaterialNo, '') = '' OR MaterialNo = @MaterialNo)"
                + " AND (IFNULL(@ConsTimeFrom, '') = '' OR substr(WeighTime, 1, 10) >= @ConsTimeFrom)"
                + " AND (IFNULL(@ConsTimeTo, '') = '' OR substr(WeighTime, 1, 10) <= @ConsTimeTo)"
                + " GROUP BY WorkOrderNo, MaterialNo ORDER BY WorkOrderNo, MaterialNo",
                search);
        }
    }
}
