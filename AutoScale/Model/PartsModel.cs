/*
 * Carries one Parts row; each property name matches an @ parameter in B_Parts.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 物料（Parts 表）
    /// </summary>
    public class PartsModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string PartNo { get; set; }

        public string PartName { get; set; }

        public string PartClass { get; set; }

        /// <summary>
        /// The non-nullable decimals and int default to 0 when unset, so an add stores 0 rather
        /// than NULL.
        /// </summary>
        public decimal UnitBarcodeWeight { get; set; }

        public decimal UnitBagWeight { get; set; }

        public string Units { get; set; }

        public int UsefulLife { get; set; }
    }
}
