/*
 * Adds, updates and deletes Parts rows keyed by company, machine and part number, using the model
 * passed to each call.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 物料
    /// </summary>
    public class B_Parts : B_Base
    {
        /// <summary>
        /// 主键条件
        /// </summary>
        private const string Key = " WHERE Corp = @Corp AND MachineID = @MachineID AND PartNo = @PartNo";

        public bool AddParts(PartsModel model)
        {
            // The NOT EXISTS guard turns a duplicate key into zero affected rows, which Write
            // reports as 'already exists'.
            return Write("INSERT INTO Parts (Corp, MachineID, PartNo, PartName, PartClass, UnitBarcodeWeight, UnitBagWeight, Units, UsefulLife)"
                + " SELECT @Corp, @MachineID, @PartNo, @PartName, @PartClass, @UnitBarcodeWeight, @UnitBagWeight, @Units, @UsefulLife"
                + " WHERE NOT EXISTS (SELECT 1 FROM Parts" + Key + ")",
                model, string.Format("Part already exists: {0}", model.PartNo));
        }

        public bool UpdateParts(PartsModel model)
        {
            // Only name, class and unit barcode weight change. Bag weight, units and useful life
            // keep their stored values.
            return Write("UPDATE Parts SET PartName = @PartName, PartClass = @PartClass, UnitBarcodeWeight = @UnitBarcodeWeight" + Key,
                model, string.Format("Part does not exist: {0}", model.PartNo));
        }

        public bool DeleteParts(PartsModel model)
        {
            return Write("DELETE FROM Parts" + Key,
                model, string.Format("Part does not exist: {0}", model.PartNo));
        }
    }
}
