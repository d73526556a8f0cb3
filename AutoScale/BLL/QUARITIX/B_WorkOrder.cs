using AutoScale.Model;

namespace AutoScale.BLL.QUARITIX
{
    /// <summary>
    /// 与 AWS 相同；线别随工单保存并在查询中返回
    /// </summary>
    public class B_WorkOrder : AWS.B_WorkOrder
    {
        public B_WorkOrder(WorkOrderModel model) : base(model)
        {
        }
    }
}
