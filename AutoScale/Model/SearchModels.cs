/*
 * Filter sets for the query classes; each property name matches an @ parameter in their SQL. Corp
 * and MachineID always restrict the rows, while the string filters are skipped when null or empty.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 工单查询条件；日期为 yyyy-MM-dd
    /// </summary>
    public class WorkOrderSearchModel
    {
        public string Corp { get; set; }

        /// <summary>
        /// Not nullable, so an unset machine is 0 and matches only rows with MachineID 0.
        /// </summary>
        public int MachineID { get; set; }

        public string WorkOrderNo { get; set; }

        public string FormulaCode { get; set; }

        public string OrderDateFrom { get; set; }

        public string OrderDateTo { get; set; }

        /// <summary>
        /// A null or empty value turns the state filter off.
        /// </summary>
        public string OrderState { get; set; }
    }

    /// <summary>
    /// 称重记录查询条件；时间为 yyyy-MM-dd HH:mm:ss
    /// </summary>
    public class WeighingRecordSearchModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string WorkOrderNo { get; set; }

        public string FormulaCode { get; set; }

        public string WeighTimeFrom { get; set; }

        public string WeighTimeTo { get; set; }
    }

    /// <summary>
    /// 报警日志查询条件；时间为 yyyy-MM-dd HH:mm:ss
    /// </summary>
    public class AlarmLogSearchModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string AlarmGroup { get; set; }

        public string AlarmTimeFrom { get; set; }

        public string AlarmTimeTo { get; set; }
    }

    /// <summary>
    /// 物料消耗查询条件；日期为 yyyy-MM-dd
    /// </summary>
    public class MaterialConsumptionSearchModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string WorkOrderNo { get; set; }

        public string MaterialNo { get; set; }

        /// <summary>
        /// Compared with the first 10 characters of WeighTime, so these bounds are whole dates.
        /// </summary>
        public string ConsTimeFrom { get; set; }

        public string ConsTimeTo { get; set; }
    }

    /// <summary>
    /// 过程数据查询条件
    /// </summary>
    public class ProcessDataSearchModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string WorkOrderNo { get; set; }

        /// <summary>
        /// Always applied: unlike the string filters, no value turns it off.
        /// </summary>
        public int OrderBatch { get; set; }
    }
}
