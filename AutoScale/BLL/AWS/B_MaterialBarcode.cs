/*
 * Adds, updates and deletes MaterialBarcode rows keyed by company, machine and barcode. Each
 * method takes its model as an argument, so one instance can serve many barcodes.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 物料条码
    /// </summary>
    public class B_MaterialBarcode : B_Base
    {
        /// <summary>
        /// 主键条件
        /// </summary>
        private const string Key = " WHERE Corp = @Corp AND MachineID = @MachineID AND Barcode = @Barcode";

        public bool AddMaterialBarcode(MaterialBarcodeModel model)
        {
            // Inserts only when no row has the same key. Zero affected rows then yield the
            // 'already exists' message.
            return Write("INSERT INTO MaterialBarcode (Corp, MachineID, Barcode, MaterialNo, UnitBarcodeWeight, ExpDate, LotNo)"
                + " SELECT @Corp, @MachineID, @Barcode, @MaterialNo, @UnitBarcodeWeight, @ExpDate, @LotNo"
                + " WHERE NOT EXISTS (SELECT 1 FROM MaterialBarcode" + Key + ")",
                model, string.Format("Material barcode already exists: {0}", model.Barcode));
        }

        public bool UpdateMaterialBarcode(MaterialBarcodeModel model)
        {
            // Affects zero rows when the key is missing, which becomes the 'does not exist'
            // message.
            return Write("UPDATE MaterialBarcode SET MaterialNo = @MaterialNo, UnitBarcodeWeight = @UnitBarcodeWeight, ExpDate = @ExpDate, LotNo = @LotNo" + Key,
                model, string.Format("Material barcode does not exist: {0}", model.Barcode));
        }

        public bool DeleteMaterialBarcode(MaterialBarcodeModel model)
        {
            return Write("DELETE FROM MaterialBarcode" + Key,
                model, string.Format("Material barcode does not exist: {0}", model.Barcode));
        }
    }
}
