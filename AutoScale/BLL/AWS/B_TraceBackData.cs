/*
 * Lists weighing records for one company and machine, each joined to its barcode's material, lot
 * and expiry, as a JSON array in weighing order.
 */
namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 追溯数据：条码的每条称重记录，带上该条码的物料、批号和有效期
    /// </summary>
    public class B_TraceBackData : B_Base
    {
        /// <param name="barcode">为空时查机台的所有条码</param>
        public string GetTraceBackData(string corp, int machineId, string barcode)
        {
            // The LEFT JOIN keeps records whose barcode has no MaterialBarcode row; their
            // material, lot and expiry come back as null.
            return Query("SELECT w.Barcode AS barcode, m.MaterialNo AS materialNo, m.LotNo AS lotNo, m.ExpDate AS expirationDate,"
                + " w.WorkOrderNo AS workOrderNo, w.FormulaCode AS formulaCode, w.Batch AS batch, w.ActualWeight AS actualWeight, w.WeighTime AS weighTime"
                + " FROM WeighingRecord w LEFT JOIN MaterialBarcode m ON m.Corp = w.Corp AND m.MachineID = w.MachineID AND m.Barcode = w.Barcode"
                + " WHERE w.Corp = @Corp AND w.MachineID = @MachineID AND (IFNULL(@Barcode, '') = '' OR w.Barcode = @Barcode)"
                + " ORDER BY w.WeighTime",
                new { Corp = corp, MachineID = machineId, Barcode = barcode });
        }
    }
}
