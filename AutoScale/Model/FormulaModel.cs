namespace AutoScale.Model
{
    /// <summary>
    /// 配方（Formula 表）
    /// </summary>
    public class FormulaModel
    {
        public string Corp { get; set; }

        public int? MachineID { get; set; }

        public string FormulaCode { get; set; }

        public string FormulaName { get; set; }

        /// <summary>
        /// 配方明细，客户端所传明细的 JSON
        /// </summary>
        public string FormulaEntrys { get; set; }
    }
}
