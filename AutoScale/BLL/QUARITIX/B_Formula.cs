using AutoScale.Model;

namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 与 AWS 相同
    /// </summary>
    public class B_Formula : AWS.B_Formula
    {
        public B_Formula(FormulaModel model) : base(model)
        {
        }
    }
}
