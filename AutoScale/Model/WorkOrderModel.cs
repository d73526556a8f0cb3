namespace AutoScale.Model
{
    /// <summary>
    /// 工单（WorkOrder 表）
    /// </summary>
    public class WorkOrderModel
    {
        public string Corp { get; set; }

        public int? MachineID { get; set; }

        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 配方代码
        /// </summary>
        public string ProductNo { get; set; }

        /// <summary>
        /// 工单日期
        /// </summary>
        public string FormDate { get; set; }

        /// <summary>
        /// 批数
        /// </summary>
        public int? OrderBatchNum { get; set; }

        /// <summary>
        /// 线别（A 或 B），只有 QUARITIX 填写
        /// </summary>
        public string LineNo { get; set; }
    }
}
