namespace AutoScale.Model.WebAPI.QUARITIX
{
    /// <summary>
    /// 新增、更新工单的参数，比 AWS 多了线别
    /// </summary>
    public class WorkOrderApi : AWS.WorkOrderApi
    {
        /// <summary>
        /// 线别：A 或 B
        /// </summary>
        public string LineNo { get; set; }
    }

    /// <summary>
    /// 删除工单的参数
    /// </summary>
    public class WorkOrderApi2 : AWS.WorkOrderApi2
    {
    }

    /// <summary>
    /// 新增、更新配方的参数
    /// </summary>
    public class FormulaModel : AWS.FormulaModel
    {
    }

    /// <summary>
    /// 删除配方的参数
    /// </summary>
    public class FormulaModel2 : AWS.FormulaModel2
    {
    }

    /// <summary>
    /// 删除物料条码的参数；物料条码都记在线边库下
    /// </summary>
    public class MaterialBacodeModel2
    {
        public string barcode { get; set; }
    }

    /// <summary>
    /// 新增、更新物料条码的参数
    /// </summary>
    public class MaterialBacodeModel : MaterialBacodeModel2
    {
        public string materialNo { get; set; }

        public decimal? unitBarcodeWeight { get; set; }

        public string expirationDate { get; set; }

        public string lotNo { get; set; }
    }

    /// <summary>
    /// 删除物料的参数；物料都记在线边库下
    /// </summary>
    public class PartModel2
    {
        public string partNo { get; set; }
    }

    /// <summary>
    /// 新增、更新物料的参数
    /// </summary>
    public class PartModel : PartModel2
    {
        public string partName { get; set; }

        public string partClass { get; set; }

        public decimal? unitBarcodeWeight { get; set; }
    }
}
