/*
 * Adds, updates and deletes one Formula row, keyed by company, machine and formula code. The model
 * given to the constructor supplies every @ parameter, and each call reports failure through Msg.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 配方
    /// </summary>
    public class B_Formula : B_Base
    {
        /// <summary>
        /// 主键条件
        /// </summary>
        private const string Key = " WHERE Corp = @Corp AND MachineID = @MachineID AND FormulaCode = @FormulaCode";

        /// <summary>
        /// Kept for the object's lifetime, so one instance acts on a single formula key.
        /// </summary>
        private FormulaModel _Model;

        public B_Formula(FormulaModel model)
        {
            _Model = model;
        }

        public bool AddFormula()
        {
            // The NOT EXISTS guard makes the insert affect zero rows on a duplicate key. Write
            // turns that into the 'already exists' message instead of a constraint error.
            return Write("INSERT INTO Formula (Corp, MachineID, FormulaCode, FormulaName, FormulaEntrys)"
                + " SELECT @Corp, @MachineID, @FormulaCode, @FormulaName, @FormulaEntrys"
                + " WHERE NOT EXISTS (SELECT 1 FROM Formula" + Key + ")",
                _Model, string.Format("Formula already exists: {0}", _Model.FormulaCode));
        }

        public bool UpdateFormula()
        {
            return Write("UPDATE Formula SET FormulaName = @FormulaName, FormulaEntrys = @FormulaEntrys" + Key,
                _Model, string.Format("Formula does not exist: {0}", _Model.FormulaCode));
        }

        public bool DeleteFormula()
        {
            return Write("DELETE FROM Formula" + Key,
                _Model, string.Format("Formula does not exist: {0}", _Model.FormulaCode));
        }
    }
}
