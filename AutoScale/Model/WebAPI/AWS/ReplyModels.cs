/*
 * Typed shapes of the JSON rows returned by the query classes. Property names equal the camelCase
 * aliases in their SELECT lists.
 */
namespace AutoScale.Model.WebAPI.AWS
{
    /// <summary>
    /// 工单查询的返回行
    /// </summary>
    public class WorkOrderModel
    {
        public string workOrderNo { get; set; }

        public string formulaCode { get; set; }

        public string workOrderDate { get; set; }

        /// <summary>
        /// Nullable because NULL columns come back as JSON null.
        /// </summary>
        public int? batch { get; set; }

        /// <summary>
        /// Not nullable, since the add path always writes state 0.
        /// </summary>
        public int orderState { get; set; }
    }

    /// <summary>
    /// 称重记录查询的返回行
    /// </summary>
    public class WeighingRecordModel
    {
        public string workOrderNo { get; set; }

        public string formulaCode { get; set; }

        public int? batch { get; set; }

        public string materialNo { get; set; }

        public string barcode { get; set; }

        /// <summary>
        /// Nullable, as a record may lack set or actual weight.
        /// </summary>
        public decimal? setWeight { get; set; }

        public decimal? actualWeight { get; set; }

        public string weighTime { get; set; }
    }

    /// <summary>
    /// 报警日志查询的返回行
    /// </summary>
    public class AlarmLogModel
    {
        public string alarmGroup { get; set; }

        public string alarmCode { get; set; }

        public string alarmText { get; set; }

        public string alarmTime { get; set; }
    }

    /// <summary>
    /// 追溯数据查询的返回行
    /// </summary>
    public class TracebackDataModel
    {
        public string barcode { get; set; }

        public string materialNo { get; set; }

        public string lotNo { get; set; }

        /// <summary>
        /// Filled from MaterialBarcode.ExpDate, so null when the barcode has no MaterialBarcode
        /// row.
        /// </summary>
        public string expirationDate { get; set; }

        public string workOrderNo { get; set; }

        public string formulaCode { get; set; }

        public int? batch { get; set; }

        public decimal? actualWeight { get; set; }

        public string weighTime { get; set; }
    }

    /// <summary>
    /// 物料消耗查询的返回行
    /// </summary>
    public class MaterialConsumptionModel
    {
        public string workOrderNo { get; set; }

        public string materialNo { get; set; }

        /// <summary>
        /// The SUM of ActualWeight for the work order and material.
        /// </summary>
        public decimal? consumption { get; set; }
    }
}
