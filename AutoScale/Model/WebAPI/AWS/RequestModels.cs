/*
 * Request bodies for the write endpoint. Each class ending in 2 carries only the key needed for a
 * delete, and the class derived from it adds the fields that add and update need. Nullable numbers
 * let an omitted field arrive as null.
 */
using Newtonsoft.Json.Linq;

namespace AutoScale.Model.WebAPI.AWS
{
    /// <summary>
    /// 删除工单的参数
    /// </summary>
    public class WorkOrderApi2
    {
        public string plant { get; set; }

        /// <summary>
        /// Null when the body omits it. The handler tests show that both a missing machineId and a
        /// machineId of 0 are rejected.
        /// </summary>
        public int? machineId { get; set; }

        public string workOrderNo { get; set; }
    }

    /// <summary>
    /// 新增、更新工单的参数
    /// </summary>
    public class WorkOrderApi : WorkOrderApi2
    {
        public string formulaCode { get; set; }

        /// <summary>
        /// The tests send both a bare date and a date with a time of day.
        /// </summary>
        public string workOrderDate { get; set; }

        /// <summary>
        /// Stored as the order's batch count.
        /// </summary>
        public int? batch { get; set; }
    }

    /// <summary>
    /// 删除配方的参数
    /// </summary>
    public class FormulaModel2
    {
        public string plant { get; set; }

        public int? machineId { get; set; }

        /// <summary>
        /// Key field for formula add, update and delete, together with plant and machineId.
        /// </summary>
        public string formulaCode { get; set; }
    }

    /// <summary>
    /// 新增、更新配方的参数
    /// </summary>
    public class FormulaModel : FormulaModel2
    {
        public string formulaName { get; set; }

        /// <summary>
        /// 配方明细，按客户端所传原样保存
        /// </summary>
        public JArray FormulaEntryList { get; set; }
    }

    /// <summary>
    /// 删除物料条码的参数
    /// </summary>
    public class MaterialBacodeModel2
    {
        public string plant { get; set; }

        public int? machineId { get; set; }

        public string barcode { get; set; }
    }

    /// <summary>
    /// 新增、更新物料条码的参数
    /// </summary>
    public class MaterialBacodeModel : MaterialBacodeModel2
    {
        public string materialNo { get; set; }

        /// <summary>
        /// Nullable, so a barcode can be added without a weight, as the trace test does.
        /// </summary>
        public decimal? unitBarcodeWeight { get; set; }

        public string expirationDate { get; set; }

        public string lotNo { get; set; }
    }

    /// <summary>
    /// 删除物料的参数
    /// </summary>
    public class PartModel2
    {
        public string plant { get; set; }

        public int? machineId { get; set; }

        /// <summary>
        /// Key field for part add, update and delete, together with plant and machineId.
        /// </summary>
        public string partNo { get; set; }
    }

    /// <summary>
    /// 新增、更新物料的参数
    /// </summary>
    public class PartModel : PartModel2
    {
        public string partName { get; set; }

        public string partClass { get; set; }

        /// <summary>
        /// Nullable, so a part can be written without a weight.
        /// </summary>
        public decimal? unitBarcodeWeight { get; set; }
    }
}
