/*
 * Manages WorkOrder rows keyed by company, machine and work order number, and queries them. Add,
 * update and delete act on the model given to the constructor, while the query takes its own
 * search model. Every new order gets state 0, and no method here changes OrderState.
 */
using AutoScale.Model;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 工单；新增的工单状态为 0（等待），之后由称重机推进
    /// </summary>
    public class B_WorkOrder : B_Base
    {
        /// <summary>
        /// 主键条件
        /// </summary>
        private const string Key = " WHERE Corp = @Corp AND MachineID = @MachineID AND WorkOrderNo = @WorkOrderNo";

        /// <summary>
        /// Supplies every @ parameter for the write methods, so it must carry the key fields before
        /// any of them is called.
        /// </summary>
        private WorkOrderModel _Model;

        public B_WorkOrder(WorkOrderModel model)
        {
            _Model = model;
        }

        public bool AddWorkOrder()
        {
            // The literal 0 sets the state whatever the model holds. NOT EXISTS makes a duplicate
            // key affect zero rows, reported as 'already exists'.
            return Write("INSERT INTO WorkOrder (Corp, MachineID, WorkOrderNo, ProductNo, FormDate, OrderBatchNum, LineNo, OrderState)"
                + " SELECT @Corp, @MachineID, @WorkOrderNo, @ProductNo, @FormDate, @OrderBatchNum, @LineNo, 0"
                + " WHERE NOT EXISTS (SELECT 1 FROM WorkOrder" + Key + ")",
                _Model, string.Format("Work order already exists: {0}", _Model.WorkOrderNo));
        }

        /// <summary>
        /// 更新配方代码、日期、批数和线别
        /// </summary>
        public bool UpdateWorkOrder()
        {
            return Write("UPDATE WorkOrder SET ProductNo = @ProductNo, FormDate = @FormDate, OrderBatchNum = @OrderBatchNum, LineNo = @LineNo" + Key,
                _Model, string.Format("Work order does not exist: {0}", _Model.WorkOrderNo));
        }

        public bool DeleteWorkOrder()
        {
            return Write("DELETE FROM WorkOrder" + Key,
                _Model, string.Format("Work order does not exist: {0}", _Model.WorkOrderNo));
        }

        /// <summary>
        /// 查询工单；空的条件不过滤，日期含当天
        /// </summary>
        public string GetWorkOrder(WorkOrderSearchModel search)
        {
            // ProductNo is returned as formulaCode and FormDate as workOrderDate. Comparing the
            // first 10 characters of FormDate makes the range cover whole days, so an order dated
            // 2026-12-02 18:30:00 matches 2026-12-02 to 2026-12-02.
            return Query("SELECT WorkOrderNo AS workOrderNo, ProductNo AS formulaCode, FormDate AS workOrderDate, OrderBatchNum AS batch, OrderState AS orderState, LineNo AS lineNo"
                + " FROM WorkOrder WHERE Corp = @Corp AND MachineID = @MachineID"
                + " AND (IFNULL(@WorkOrderNo, '') = '' OR WorkOrderNo = @WorkOrderNo)"
                + " AND (IFNULL(@FormulaCode, '') = '' OR ProductNo = @FormulaCode)"
                + " AND (IFNULL(@OrderDateFrom, '') = '' OR substr(FormDate, 1, 10) >= @OrderDateFrom)"
                + " AND (IFNULL(@OrderDateTo, '') = '' OR substr(FormDate, 1, 10) <= @OrderDateTo)"
                + " AND (IFNULL(@OrderState, '') = '' OR OrderState = @OrderState)"
                + " ORDER BY FormDate, WorkOrderNo",
                search);
        }
    }
}
