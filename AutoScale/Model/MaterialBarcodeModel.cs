/*
 * Carries one MaterialBarcode row; property names match the @ parameters used by
 * B_MaterialBarcode.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 物料条码（MaterialBarcode 表）
    /// </summary>
    public class MaterialBarcodeModel
    {
        public string Corp { get; set; }

        public int MachineID { get; set; }

        public string Barcode { get; set; }

        public string MaterialNo { get; set; }

        /// <summary>
        /// Nullable, so a missing weight is stored as NULL.
        /// </summary>
        public decimal? UnitBarcodeWeight { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ExpDate { get; set; }

        public string LotNo { get; set; }
    }
}
