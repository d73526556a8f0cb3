/*
 * Serves JSON, or JSONP when a valid callback is given, for five kinds of feeder data looked up by
 * plant and machine id. ProcessRequest reads the "option" value and dispatches to one private
 * query method. Each query method checks machineId and any time range in the query string, calls a
 * business-layer object that returns a JSON string and reports errors through its Msg property,
 * then wraps the rows in a ReturnDataModel with success 1. A query method signals failure by
 * throwing: ProcessRequest's catch turns the message into a success-0 reply, and its finally
 * writes whatever reply was built. Each query method logs one entry in its own finally, so a
 * failed query is logged twice: once under its action name and once as "SystemError".
 */
using System;
using System.Collections.Generic;
using System.Web;
using AWS.WebAPI.ApiModel;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoScale.Model.WebAPI.AWS;


namespace AWS.WebAPI.api
{
    /// <summary>
    /// Handler1 的摘要说明
    /// </summary>
    public class Handler1 : IHttpHandler
    {
        /// <summary>
        /// The early returns inside the try still run the finally block, so the error JSON they set
        /// is written to the response. resultJson starts empty, so the response body is empty only
        /// if no branch assigns it.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string action = string.Empty;
            string callback = string.Empty;
            string resultJson = string.Empty;

            try
            {
                context.Response.ContentType = "text/plain";
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Access-Control-Allow-Methods", "GET,POST");

                // The query string wins over the form. Because ?? only reacts to null, "?option="
                // yields an empty string, the form is not consulted, and the reply is "Missing
                // parameter:option".
                action = context.Request.QueryString["option"] ?? (context.Request.Form["option"] == null ? string.Empty : context.Request.Form["option"]);
                // The callback is read only from the query string; a form field named callback is
                // ignored.
                callback = context.Request.QueryString["callback"] ?? string.Empty;
                // An empty callback means plain JSON. A non-empty one must match
                // IsValidCallbackName: "cb" passes, "alert(1)" fails.
                if (!string.IsNullOrEmpty(callback) && !IsValidCallbackName(callback))
                {
                    // Clearing the callback before returning makes the finally block write the
                    // error as plain JSON instead of wrapping it in the rejected name.
                    callback = string.Empty;
                    // The one-argument constructor leaves success at 0 and rtndata as an empty
                    // list, so every error reply has the same shape as a data reply.
                    resultJson = JsonConvert.SerializeObject(new ReturnDataModel<string>("Invalid parameter:callback"));
                    return;
                }
                if (string.IsNullOrEmpty(action))
                {
                    resultJson = JsonConvert.SerializeObject(new ReturnDataModel<string>("Missing parameter:option"));
                    return;
                }

                // The option is lowercased before matching, so "GetWorkOrder" and "getworkorder"
                // reach the same branch. Each branch fills resultJson only on success; failures
                // arrive in the catch below.
                switch (action.ToLower())
                {
                    case "getworkorder"://获取连续投料机工单信息
                        GetWorkOrder(context, ref resultJson);
                        break;
                    case "getweighingrecord"://获取连续投料机称重记录
                        GetWeighingRecord(context, ref resultJson);
                        break;
                    case "getalarmlog"://获取连续投料机报警日志
                        GetAlarmLog(context, ref resultJson);
                        break;
                    case "gettracebackdata"://获取连续投料机追溯数据
                        GetTraceBackData(context, ref resultJson);
                        break;
                    case "getmaterialconsumption"://获取连续投料机物料消耗
                        GetMaterialConsumption(context, ref resultJson);
                        break;
                    // An unrecognised but non-empty option gets a success-0 reply and does not
                    // reach the catch or its log.
                    default:
                        resultJson = JsonConvert.SerializeObject(new ReturnDataModel<string>("Invalid parameter:option"));
                        break;
                }
            }
            catch (Exception ex)
            {
                // This catches the validation and business-layer errors thrown by the query
                // methods. The message becomes rtnmsg with success 0, so text such as "Invalid
                // parameter:machineId" reaches the client unchanged.
                resultJson = JsonConvert.SerializeObject(new ReturnDataModel<string>(ex.Message));
                var m_LogModel = new LogModel();
                m_LogModel.ActionName = "SystemError";
                m_LogModel.Remark = ex.Message;
                List<string> sList_Log = new List<string>() { JsonConvert.SerializeObject(m_LogModel) };
                // This entry has only ActionName and Remark set. The query method that threw has
                // already written its own entry with the parameters and IP.
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
            finally
            {
                // This is JSONP wrapping: with callback "cb" and body {"success":1,...} the output
                // is cb({"success":1,...}). The content type stays text/plain in both cases.
                if (!string.IsNullOrEmpty(callback))
                {
                    resultJson = callback + "(" + resultJson + ")";
                }
                context.Response.Write(resultJson);
                // CompleteRequest skips the remaining pipeline events after the body is written.
                context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        ///获取连续投料机物料消耗
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="s"></param>
        private void GetMaterialConsumption(HttpContext hc, ref string s)
        {
            // The log model is created outside the try so the finally block can write it on every
            // path, whether the query succeeds or fails validation.
            var _LogModel = new LogModel();
            try
            {
                _LogModel.ActionName = "GetMaterialConsumption";
                // REMOTE_ADDR is the address of the direct peer, which is what gets logged as the
                // request IP.
                _LogModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                // An absent or empty plant falls back to "A1". It is passed on as Corp in the
                // search model.
                var plant = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                var machineId = hc.Request.QueryString["machineId"];
                // This short form is a placeholder, so a machineId failure still logs plant and
                // the raw machineId. Once the search model is built, it is replaced with that
                // model's JSON.
                _LogModel.Params = string.Format("Corp:{0},MachineId:{1}",
                    plant, machineId);

                int machineIdInt = 0;
                // machineId is required and must parse as a 32-bit int. "12a", or a value too
                // large for int such as "99999999999", fails TryParse and is reported as invalid
                // rather than missing.
                if (string.IsNullOrEmpty(machineId))
                {
                    _LogModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }
                else if (!int.TryParse(machineId, out machineIdInt))
                {
                    _LogModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }

                MaterialConsumptionSearchModel params_m = new MaterialConsumptionSearchModel();
                params_m.Corp = plant;
                params_m.MachineID = machineIdInt;
                params_m.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                params_m.MaterialNo = hc.Request.QueryString["materialNo"];
                params_m.ConsTimeFrom = hc.Request.QueryString["consTimeFrom"];
                params_m.ConsTimeTo = hc.Request.QueryString["consTimeTo"];
                // This is serialized before the dates are reformatted, so the log shows the dates
                // as the client sent them.
                _LogModel.Params = JsonConvert.SerializeObject(params_m);

                // An absent consTimeFrom is left as null and passed to the business layer
                // unchanged, which leaves that end of the range open.
                if (!string.IsNullOrEmpty(params_m.ConsTimeFrom))
                {
                    // Only the length is checked, not the characters. yyyyMMdd becomes yyyy-MM-dd,
                    // and "abcdefgh" would be accepted and become "abcd-ef-gh".
                    if (params_m.ConsTimeFrom.Length != 8)
                    {
                        _LogModel.ResultStr = "Invalid parameter: consTimeFrom";
                        throw new Exception(_LogModel.ResultStr);
                    }
                    // Substring(6) takes the last two characters, the day, since the length is
                    // already fixed at 8.
                    params_m.ConsTimeFrom = string.Format("{0}-{1}-{2}"
                        , params_m.ConsTimeFrom.Substring(0, 4)
                        , params_m.ConsTimeFrom.Substring(4, 2)
                        , params_m.ConsTimeFrom.Substring(6));
                }

                if (!string.IsNullOrEmpty(params_m.ConsTimeTo))
                {
                    if (params_m.ConsTimeTo.Length != 8)
                    {
                        _LogModel.ResultStr = "Invalid parameter: consTimeTo";
                        throw new Exception(_LogModel.ResultStr);
                    }
                    params_m.ConsTimeTo = string.Format("{0}-{1}-{2}"
                        , params_m.ConsTimeTo.Substring(0, 4)
                        , params_m.ConsTimeTo.Substring(4, 2)
                        , params_m.ConsTimeTo.Substring(6));
                }

                B_MaterialConsumption b_MaterialConsumption = new AutoScale.BLL.AWS.B_MaterialConsumption();
                // The business object returns rows as a JSON string and reports errors only
                // through Msg. Any non-blank Msg is treated as failure, even if JSON came back.
                string str_json = b_MaterialConsumption.GetMaterialConsumption(params_m);
                if (!string.IsNullOrWhiteSpace(b_MaterialConsumption.Msg))
                {
                    _LogModel.ResultStr = b_MaterialConsumption.Msg;
                    throw new Exception(_LogModel.ResultStr);
                }

                ReturnDataModel<MaterialConsumptionModel> mReturn = new ReturnDataModel<MaterialConsumptionModel>();
                mReturn.success = 1;   //成功标记【1成功0失败】
                mReturn.rtnmsg = "ok"; //成功或者失败的消息：ok  还是 出错信息
                // When the JSON deserializes to null, for example the literal null, rtndata
                // becomes an empty list, so clients always get an array.
                mReturn.rtndata = JsonConvert.DeserializeObject<List<MaterialConsumptionModel>>(str_json) ?? new List<MaterialConsumptionModel>();
                s = JsonConvert.SerializeObject(mReturn);
                // IsSuccess is set only after s is assigned. Every thrown path leaves it false in
                // the log.
                _LogModel.IsSuccess = true;
                return;
            }
            catch (Exception ex)
            {
                // This overwrites ResultStr with the message of whatever was thrown, including
                // exceptions from the business layer or from JSON parsing, then passes the
                // exception to ProcessRequest.
                _LogModel.ResultStr = ex.Message;
                throw;
            }
            finally
            {
                // This finally writes exactly one log entry per call, after the catch has recorded
                // the error text.
                List<string> sList_Log = new List<string>();
                sList_Log.Add(JsonConvert.SerializeObject(_LogModel));
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
        }

        /// <summary>
        ///获取连续投料机追溯数据
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="s"></param>
        private void GetTraceBackData(HttpContext hc, ref string s)
        {
            // Trace-back lookup takes only plant, machineId and barcode, with no time range. The
            // business call gets plain arguments instead of a search model, so the log keeps the
            // short Params format.
            var _LogModel = new LogModel();
            try
            {
                _LogModel.ActionName = "GetTraceBackData";
                _LogModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                var plant = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                var machineId = hc.Request.QueryString["machineId"];
                // A missing barcode becomes an empty string rather than null, both in the log and
                // in the business call.
                var barcode = hc.Request.QueryString["barcode"] ?? string.Empty;
                

                _LogModel.Params = string.Format("Corp:{0},MachineId:{1},Barcode:{2}",
                    plant, machineId, barcode);

                int machineIdInt = 0;
                if (string.IsNullOrEmpty(machineId))
                {
                    _LogModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }
                else if (!int.TryParse(machineId, out machineIdInt))
                {
                    _LogModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }

                B_TraceBackData b_TraceBackData = new AutoScale.BLL.AWS.B_TraceBackData();
                // An empty barcode is still passed through. What it matches is decided by
                // B_TraceBackData.
                string str_json = b_TraceBackData.GetTraceBackData(plant, machineIdInt, barcode);
                if (!string.IsNullOrWhiteSpace(b_TraceBackData.Msg))
                {
                    _LogModel.ResultStr = b_TraceBackData.Msg;
                    throw new Exception(_LogModel.ResultStr);
                }

                ReturnDataModel<TracebackDataModel> mReturn = new ReturnDataModel<TracebackDataModel>();
                mReturn.success = 1;   //成功标记【1成功0失败】
                mReturn.rtnmsg = "ok"; //成功或者失败的消息：ok  还是 出错信息
                mReturn.rtndata = JsonConvert.DeserializeObject<List<TracebackDataModel>>(str_json) ?? new List<TracebackDataModel>();
                s = JsonConvert.SerializeObject(mReturn);
                _LogModel.IsSuccess = true;
                return;
            }
            catch (Exception ex)
            {
                _LogModel.ResultStr = ex.Message;
                // As in the other query methods, the exception goes on to ProcessRequest's catch,
                // which builds the success-0 reply.
                throw ex;
            }
            finally
            {
                List<string> sList_Log = new List<string>();
                sList_Log.Add(JsonConvert.SerializeObject(_LogModel));
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
        }

        /// <summary>
        ///获取连续投料机报警日志
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="s"></param>
        private void GetAlarmLog(HttpContext hc, ref string s)
        {
            // Alarm-log lookup follows the same flow as the material query, but its time bounds
            // carry a time of day.
            var _LogModel = new LogModel();
            try
            {
                _LogModel.ActionName = "GetAlarmLog";
                _LogModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                var plant = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                var machineId = hc.Request.QueryString["machineId"];
                _LogModel.Params = string.Format("Corp:{0},MachineId:{1}",
                    plant, machineId);

                int machineIdInt = 0;
                if (string.IsNullOrEmpty(machineId))
                {
                    _LogModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }
                else if (!int.TryParse(machineId, out machineIdInt))
                {
                    _LogModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }

                AlarmLogSearchModel params_m = new AlarmLogSearchModel();
                params_m.Corp = plant;
                params_m.MachineID = machineIdInt;
                // alarmGroup is passed unchecked and may be null when absent.
                params_m.AlarmGroup = hc.Request.QueryString["alarmGroup"];
                params_m.AlarmTimeFrom = hc.Request.QueryString["alarmTimeFrom"];
                params_m.AlarmTimeTo = hc.Request.QueryString["alarmTimeTo"];
                _LogModel.Params = JsonConvert.SerializeObject(params_m);

                // An absent alarmTimeFrom stays null, so the range has no lower bound.
                if (!string.IsNullOrEmpty(params_m.AlarmTimeFrom))
                {
                    // The bound must be exactly 14 characters, yyyyMMddHHmmss. Only the length is
                    // checked.
                    if (params_m.AlarmTimeFrom.Length != 14)
                    {
                        _LogModel.ResultStr = "Invalid parameter: alarmTimeFrom";
                        throw new Exception(_LogModel.ResultStr);
                    }

                    // The six pieces are 4+2+2+2+2+2 characters, so "abcdefghijklmn" would become
                    // "abcd-ef-gh ij:kl:mn". Substring(12) takes the final two characters, the
                    // seconds.
                    params_m.AlarmTimeFrom = string.Format("{0}-{1}-{2} {3}:{4}:{5}"
                        , params_m.AlarmTimeFrom.Substring(0, 4)
                        , params_m.AlarmTimeFrom.Substring(4, 2)
                        , params_m.AlarmTimeFrom.Substring(6, 2)
                        , params_m.AlarmTimeFrom.Substring(8, 2)
                        , params_m.AlarmTimeFrom.Substring(10, 2)
                        , params_m.AlarmTimeFrom.Substring(12));
                }

                if (!string.IsNullOrEmpty(params_m.AlarmTimeTo))
                {
                    // The upper bound follows the same 14-character rule. No check compares it
                    // with the lower bound.
                    if (params_m.AlarmTimeTo.Length != 14)
                    {
                        _LogModel.ResultStr = "Invalid parameter: alarmTimeTo";
                        throw new Exception(_LogModel.ResultStr);
                    }

                    params_m.AlarmTimeTo = string.Format("{0}-{1}-{2} {3}:{4}:{5}"
                        , params_m.AlarmTimeTo.Substring(0, 4)
                        , params_m.AlarmTimeTo.Substring(4, 2)
                        , params_m.AlarmTimeTo.Substring(6, 2)
                        , params_m.AlarmTimeTo.Substring(8, 2)
                        , params_m.AlarmTimeTo.Substring(10, 2)
                        , params_m.AlarmTimeTo.Substring(12));
                }

                B_Alarm b_Alarm = new AutoScale.BLL.AWS.B_Alarm();
                string str_json = b_Alarm.GetAlarmLog(params_m);
                // Any non-blank Msg from B_Alarm becomes the error message, and the returned JSON
                // is discarded.
                if (!string.IsNullOrWhiteSpace(b_Alarm.Msg))
                {
                    _LogModel.ResultStr = b_Alarm.Msg;
                    throw new Exception(_LogModel.ResultStr);
                }

                ReturnDataModel<AlarmLogModel> mReturn = new ReturnDataModel<AlarmLogModel>();
                mReturn.success = 1;   //成功标记【1成功0失败】
                mReturn.rtnmsg = "ok"; //成功或者失败的消息：ok  还是 出错信息
                mReturn.rtndata = JsonConvert.DeserializeObject<List<AlarmLogModel>>(str_json) ?? new List<AlarmLogModel>();
                s = JsonConvert.SerializeObject(mReturn);
                _LogModel.IsSuccess = true;
                return;
            }
            catch (Exception ex)
            {
                _LogModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> sList_Log = new List<string>();
                sList_Log.Add(JsonConvert.SerializeObject(_LogModel));
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
        }

        /// <summary>
        /// 获取连续投料机工單信息
        /// </summary>
        /// <param name="hc">HttpContext</param>
        /// <param name="s">out string</param>
        private void GetWorkOrder(HttpContext hc, ref string s)
        {
            // Work-order lookup. Its machineId messages put a space after the colon, unlike the
            // other query methods, so clients comparing rtnmsg text see a different string here.
            var _LogModel = new LogModel();
            try
            {
                _LogModel.ActionName = "GetWorkOrder";
                _LogModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                var plant = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                var machineId = hc.Request.QueryString["machineId"];
                _LogModel.Params = string.Format("Corp:{0},MachineId:{1}",
                    plant, machineId);

                int machineIdInt = 0;
                if (string.IsNullOrEmpty(machineId))
                {
                    _LogModel.ResultStr = "Missing parameter: machineId";
                    throw new Exception(_LogModel.ResultStr);
                }
                else if (!int.TryParse(machineId, out machineIdInt))
                {
                    _LogModel.ResultStr = "Invalid parameter: machineId";
                    throw new Exception(_LogModel.ResultStr);
                }

                // This model only carries plant and machine id into the B_WorkOrder constructor.
                // It is a different type from the WorkOrderModel used for the response rows, which
                // is why both are written with full namespaces.
                AutoScale.Model.WorkOrderModel m_WorkOrderModel = new AutoScale.Model.WorkOrderModel();
                m_WorkOrderModel.Corp = plant;
                m_WorkOrderModel.MachineID = machineIdInt;

                WorkOrderSearchModel params_m = new WorkOrderSearchModel();
                params_m.Corp = plant;
                params_m.MachineID = machineIdInt;
                params_m.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                params_m.FormulaCode = hc.Request.QueryString["formulaCode"];
                params_m.OrderDateFrom = hc.Request.QueryString["orderDateFrom"];
                params_m.OrderDateTo = hc.Request.QueryString["orderDateTo"];
                // orderState is passed as given, with no validation. It is null when absent.
                params_m.OrderState = hc.Request.QueryString["orderState"];
                _LogModel.Params = JsonConvert.SerializeObject(params_m);

                // Order dates use the 8-character yyyyMMdd form, like the material query, not the
                // 14-character form used for alarms and weighing.
                if (!string.IsNullOrEmpty(params_m.OrderDateFrom))
                {
                    if (params_m.OrderDateFrom.Length != 8)
                    {
                        _LogModel.ResultStr = "Invalid parameter: orderDateFrom";
                        throw new Exception(_LogModel.ResultStr);
                    }
                    params_m.OrderDateFrom = string.Format("{0}-{1}-{2}"
                        , params_m.OrderDateFrom.Substring(0, 4)
                        , params_m.OrderDateFrom.Substring(4, 2)
                        , params_m.OrderDateFrom.Substring(6));
                }

                if (!string.IsNullOrEmpty(params_m.OrderDateTo))
                {
                    if (params_m.OrderDateTo.Length != 8)
                    {
                        _LogModel.ResultStr = "Invalid parameter: orderDateTo";
                        throw new Exception(_LogModel.ResultStr);
                    }
                    params_m.OrderDateTo = string.Format("{0}-{1}-{2}"
                        , params_m.OrderDateTo.Substring(0, 4)
                        , params_m.OrderDateTo.Substring(4, 2)
                        , params_m.OrderDateTo.Substring(6));
                }

                // B_WorkOrder needs the plant and machine both in its constructor and again in the
                // search model passed to GetWorkOrder.
                B_WorkOrder b_WorkOrder = new AutoScale.BLL.AWS.B_WorkOrder(m_WorkOrderModel);
                string str_json = b_WorkOrder.GetWorkOrder(params_m);
                if (!string.IsNullOrWhiteSpace(b_WorkOrder.Msg))
                {
                    _LogModel.ResultStr = b_WorkOrder.Msg;
                    throw new Exception(_LogModel.ResultStr);
                }

                ReturnDataModel<AutoScale.Model.WebAPI.AWS.WorkOrderModel> mReturn = new ReturnDataModel<AutoScale.Model.WebAPI.AWS.WorkOrderModel>();
                mReturn.success = 1;   //成功标记【1成功0失败】
                mReturn.rtnmsg = "ok"; //成功或者失败的消息：ok  还是 出错信息
                // The response rows use the WebAPI WorkOrderModel. A null result becomes an empty
                // list, as in the other query methods.
                mReturn.rtndata = JsonConvert.DeserializeObject<List<AutoScale.Model.WebAPI.AWS.WorkOrderModel>>(str_json) ?? new List<AutoScale.Model.WebAPI.AWS.WorkOrderModel>();
                s = JsonConvert.SerializeObject(mReturn);
                _LogModel.IsSuccess = true;
                return;
            }
            catch (Exception ex)
            {
                _LogModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> sList_Log = new List<string>();
                sList_Log.Add(JsonConvert.SerializeObject(_LogModel));
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
        }

        /// <summary>
        /// 获取连续投料机称重记录
        /// </summary>
        /// <param name="hc">HttpContext</param>
        /// <param name="s">out string</param>
        private void GetWeighingRecord(HttpContext hc, ref string s)
        {
            // Weighing-record lookup by plant and machine, with optional work order, formula code
            // and a 14-character weigh time range.
            var _LogModel = new LogModel();
            try
            {
                _LogModel.ActionName = "GetWeighingRecord";
                _LogModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                var plant = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                var machineId = hc.Request.QueryString["machineId"];
                _LogModel.Params = string.Format("Corp:{0},MachineId:{1}",
                    plant, machineId);

                int machineIdInt = 0;
                if (string.IsNullOrEmpty(machineId))
                {
                    _LogModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }
                else if (!int.TryParse(machineId, out machineIdInt))
                {
                    _LogModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(_LogModel.ResultStr);
                }

                WeighingRecordSearchModel params_m = new WeighingRecordSearchModel();
                params_m.Corp = plant;
                params_m.MachineID = machineIdInt;
                // workOrderNo and formulaCode are optional filters and are null when absent.
                params_m.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                params_m.FormulaCode = hc.Request.QueryString["formulaCode"];
                params_m.WeighTimeFrom = hc.Request.QueryString["weighTimeFrom"];
                params_m.WeighTimeTo = hc.Request.QueryString["weighTimeTo"];
                _LogModel.Params = JsonConvert.SerializeObject(params_m);

                if (!string.IsNullOrEmpty(params_m.WeighTimeFrom))
                {
                    // Only the length is checked here as well. A 14-digit value such as
                    // yyyyMMddHHmmss becomes "yyyy-MM-dd HH:mm:ss", and malformed digits are left
                    // for the business layer to reject.
                    if (params_m.WeighTimeFrom.Length != 14)
                    {
                        _LogModel.ResultStr = "Invalid parameter: weighTimeFrom";
                        throw new Exception(_LogModel.ResultStr);
                    }

                    params_m.WeighTimeFrom = string.Format("{0}-{1}-{2} {3}:{4}:{5}"
                        , params_m.WeighTimeFrom.Substring(0, 4)
                        , params_m.WeighTimeFrom.Substring(4, 2)
                        , params_m.WeighTimeFrom.Substring(6, 2)
                        , params_m.WeighTimeFrom.Substring(8, 2)
                        , params_m.WeighTimeFrom.Substring(10, 2)
                        , params_m.WeighTimeFrom.Substring(12));
                }

                if (!string.IsNullOrEmpty(params_m.WeighTimeTo))
                {
                    if (params_m.WeighTimeTo.Length != 14)
                    {
                        _LogModel.ResultStr = "Invalid parameter: weighTimeTo";
                        throw new Exception(_LogModel.ResultStr);
                    }

                    params_m.WeighTimeTo = string.Format("{0}-{1}-{2} {3}:{4}:{5}"
                        , params_m.WeighTimeTo.Substring(0, 4)
                        , params_m.WeighTimeTo.Substring(4, 2)
                        , params_m.WeighTimeTo.Substring(6, 2)
                        , params_m.WeighTimeTo.Substring(8, 2)
                        , params_m.WeighTimeTo.Substring(10, 2)
                        , params_m.WeighTimeTo.Substring(12));
                }

                B_WeighingRecord b_WeighingRecord = new AutoScale.BLL.AWS.B_WeighingRecord();
                string str_json = b_WeighingRecord.GetWeighingRecord(params_m);
                // A non-blank Msg from B_WeighingRecord aborts the call, and the message becomes
                // rtnmsg.
                if (!string.IsNullOrWhiteSpace(b_WeighingRecord.Msg))
                {
                    _LogModel.ResultStr = b_WeighingRecord.Msg;
                    throw new Exception(_LogModel.ResultStr);
                }

                ReturnDataModel<WeighingRecordModel> mReturn = new ReturnDataModel<WeighingRecordModel>();
                mReturn.success = 1; //成功标记【1成功0失败】
                mReturn.rtnmsg = "ok";  //成功或者失败的消息：ok  还是 出错信息
                mReturn.rtndata = JsonConvert.DeserializeObject<List<WeighingRecordModel>>(str_json) ?? new List<WeighingRecordModel>();
                s = JsonConvert.SerializeObject(mReturn);
                _LogModel.IsSuccess = true;
                return;
            }
            catch (Exception ex)
            {
                _LogModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> sList_Log = new List<string>();
                sList_Log.Add(JsonConvert.SerializeObject(_LogModel));
                Common.Log.GetIns().WriteReadmeLog(sList_Log, Common.Log.LogType.DIAL);
            }
        }

        /// <summary>
        /// Accepts a JavaScript-style identifier or a dotted path of them, built from letters,
        /// digits, _ and $, with no leading digit in any segment. "jQuery1_cb" and
        /// "app.handlers.done" match; "1cb", "a.b." and "cb()" do not.
        /// </summary>
        private static bool IsValidCallbackName(string name)
        {
            return Regex.IsMatch(name, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$");
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
