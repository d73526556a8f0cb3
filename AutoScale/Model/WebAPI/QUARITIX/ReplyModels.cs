namespace AutoScale.Model.WebAPI.QUARITIX
{
    /// <summary>
    /// 工单查询的返回行，比 AWS 多了线别
    /// </summary>
    public class WorkOrder : AWS.WorkOrderModel
    {
        public string lineNo { get; set; }
    }

    /// <summary>
    /// 称重记录查询的返回行
    /// </summary>
    public class WeighingRecord : AWS.WeighingRecordModel
    {
    }

    /// <summary>
    /// 报警日志查询的返回行
    /// </summary>
    public class AlarmLog : AWS.AlarmLogModel
    {
    }

    /// <summary>
    /// 物料消耗查询的返回行
    /// </summary>
    public class MaterialConsumption : AWS.MaterialConsumptionModel
    {
    }

    /// <summary>
    /// 过程数据查询的返回行
    /// </summary>
    public class ProcessData
    {
        public string workOrderNo { get; set; }

        public int batch { get; set; }

        public string paramName { get; set; }

        public string paramValue { get; set; }

        public string recordTime { get; set; }
    }
}
