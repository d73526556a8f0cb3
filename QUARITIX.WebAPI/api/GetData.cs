/*
 * An ASP.NET HTTP handler that serves read-only QUARITIX queries, choosing one of five query
 * methods by the "option" parameter. Each query method reads the plant and machine id from the
 * query string, checks and reformats its filters, and passes a search model to a business-layer
 * class. The business class returns a JSON list, which is rewrapped as a ReturnDataModel with
 * success 1 and "ok". Every failure surfaces as an exception that ProcessRequest turns into an
 * error body, and the body is written once in its finally block, wrapped as JSONP when a valid
 * callback is given. Each query method writes its own LogModel entry, and unhandled errors are
 * logged again as "SystemError".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using AutoScale.BLL.QUARITIX;
using AutoScale.Model;
using AutoScale.Model.WebAPI.QUARITIX;
using Common;
using Newtonsoft.Json;
using QUARITIX.WebAPI.ApiModel;

namespace QUARITIX.WebAPI.api
{
    /// <summary>
    /// QUARITIX API
    /// </summary>
    public class GetData : IHttpHandler
    {
        /// <summary>
        /// Entry point for every request. The response body is built only in rtndata, and the
        /// single write happens in the finally block, so every return, break or exception below
        /// still produces exactly one response.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string option = string.Empty;
            string cb = string.Empty;
            // Stays empty until a branch assigns it; the query methods fill it through their ref
            // parameter only on success.
            string rtndata = string.Empty;
            try
            {
                context.Response.ContentType = "text/plain";
                // Lets pages from any origin call the handler directly, alongside the JSONP path
                // below.
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.AddHeader("Access-Control-Allow-Methods", "GET,POST");

                // A query-string value wins over a posted form field; when neither is present the
                // option is empty, not null.
                option = context.Request.QueryString["option"] ?? (context.Request.Form["option"] == null ? string.Empty : context.Request.Form["option"]);
                // The callback is read only from the query string, never from the form.
                cb = context.Request.QueryString["callback"] ?? string.Empty;

                // An empty callback means plain JSON. A non-empty callback must pass the
                // identifier check before it is echoed back inside the response text.
                if (!string.IsNullOrEmpty(cb) && !IsValidCallbackName(cb))
                {
                    // Clearing the callback here means the error body below is sent as bare JSON
                    // rather than wrapped in the rejected name. The return still runs the finally
                    // block.
                    cb = string.Empty;
                    rtndata = JsonConvert.SerializeObject(new ReturnDataModel<string>("Invalid parameter:callback", 0));
                    return;
                }

                // Checked after the callback so that a valid callback still wraps this error.
                if (string.IsNullOrEmpty(option))
                {
                    rtndata = JsonConvert.SerializeObject(new ReturnDataModel<string>("Missing parameter:option", 0));
                    return;
                }

                // Lowercasing makes the option case-insensitive, so "GetWorkOrder" and
                // "getworkorder" reach the same method.
                switch (option.ToLower())
                {
                    case "getworkorder":
                        this.GetWorkOrder(context, ref rtndata);
                        break;
                    case "getweighingrecord":
                        this.GetWeighingRecord(context, ref rtndata);
                        break;
                    case "getalarmlog":
                        this.GetAlarmLog(context, ref rtndata);
                        break;
                    case "getmaterialconsumption":
                        this.GetMaterialConsumption(context, ref rtndata);
                        break;
                    case "getprocessdata":
                        this.GetProcessData(context, ref rtndata);
                        break;
                    // Any unrecognised option is answered with an error body and is not logged.
                    default:
                        rtndata = JsonConvert.SerializeObject(new ReturnDataModel<string>("Invalid parameter:option", 0));
                        break;
                }
            }
            catch (Exception ex)
            {
                // The query methods report bad input and business-layer messages by throwing, so
                // ex.Message becomes the rtnmsg the client sees, for example "Invalid
                // parameter:machineId", built with a status of 0.
                rtndata = JsonConvert.SerializeObject(new ReturnDataModel<string>(ex.Message, 0));

                // A failure inside a query method has already been logged by that method's finally
                // block, so such failures produce two log entries: the method's own and this
                // "SystemError" one.
                LogModel lm = new LogModel();
                lm.ActionName = "SystemError";
                lm.Remark = ex.Message;

                List<string> llst = new List<string> { JsonConvert.SerializeObject(lm) };
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);

            }
            finally
            {
                // JSONP form: with callback "cb.done" and body {"success":1}, the text sent is
                // cb.done({"success":1}).
                if (!string.IsNullOrEmpty(cb))
                {
                    rtndata = cb + "(" + rtndata + ")";
                }
                context.Response.Write(rtndata);
                // Skips the remaining pipeline events once the body has been written.
                context.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Accepts one or more dot-separated identifiers, each starting with a letter, underscore
        /// or dollar sign. For example, "jQuery123_cb" and "a.b$" pass, while "1abc", "a..b" and
        /// "alert(1)" fail.
        /// </summary>
        private static bool IsValidCallbackName(string name)
        {
            return Regex.IsMatch(name, @"^[A-Za-z_$][0-9A-Za-z_$]*(\.[A-Za-z_$][0-9A-Za-z_$]*)*$");
        }

        /// <summary>
        /// Queries work orders for one machine. The machineId is required; workOrderNo,
        /// formulaCode, orderState and the yyyyMMdd date bounds are optional. On success s receives
        /// the serialized ReturnDataModel; on failure the exception propagates to ProcessRequest.
        /// </summary>
        private void GetWorkOrder(HttpContext hc, ref string s)
        {
            LogModel lm = new LogModel();
            try
            {
                lm.ActionName = "GetWorkOrder";
                lm.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                // A missing or empty plant falls back to "A1"; the same default is used by every
                // query method.
                string pCorp = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                string pMachineId = hc.Request.QueryString["machineId"];
                // A first log value, recorded before validation, so a failed machineId check still
                // logs the raw input. It is replaced below once the search model exists.
                lm.Params = string.Format("Corp:{0},MachineId:{1}", pCorp, pMachineId);

                int machineID = 0;
                if (string.IsNullOrEmpty(pMachineId))
                {
                    // This message has a space after the colon, unlike the machineId messages in
                    // the other query methods; clients comparing texts see the difference.
                    lm.ResultStr = "Missing parameter: machineId";
                    throw new Exception(lm.ResultStr);
                }

                // int.TryParse rejects non-numeric text and values outside the Int32 range, so
                // "abc" and "99999999999" both end here. A leading sign is accepted, so "-5"
                // passes.
                if (!int.TryParse(pMachineId, out machineID))
                {
                    lm.ResultStr = "Invalid parameter: machineId";
                    throw new Exception(lm.ResultStr);
                }
                else
                {
                    // B_WorkOrder takes this model in its constructor as well as the search model
                    // in its call, and both carry the same plant and machine id.
                    WorkOrderModel wom = new WorkOrderModel();
                    wom.Corp = pCorp;
                    wom.MachineID = machineID;

                    WorkOrderSearchModel wos = new WorkOrderSearchModel();
                    wos.Corp = pCorp;
                    wos.MachineID = machineID;
                    wos.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                    wos.FormulaCode = hc.Request.QueryString["formulaCode"];
                    wos.OrderDateFrom = hc.Request.QueryString["orderDateFrom"];
                    wos.OrderDateTo = hc.Request.QueryString["orderDateTo"];
                    wos.OrderState = hc.Request.QueryString["orderState"];

                    // Serialized before the dates are reformatted, so the log keeps the dates
                    // exactly as the client sent them.
                    lm.Params = JsonConvert.SerializeObject(wos);
                    if (!string.IsNullOrEmpty(wos.OrderDateFrom))
                    {
                        // Only the length is checked. "12345678" is copied into "1234-56-78"; any
                        // other length, such as 7 or 10 characters, is rejected.
                        if (wos.OrderDateFrom.Length != 8)
                        {
                            lm.ResultStr = "Invalid parameter: orderDateFrom";
                            throw new Exception(lm.ResultStr);
                        }
                        wos.OrderDateFrom = string.Format("{0}-{1}-{2}", wos.OrderDateFrom.Substring(0,4), wos.OrderDateFrom.Substring(4, 2), wos.OrderDateFrom.Substring(6));
                    }

                    if (!string.IsNullOrEmpty(wos.OrderDateTo))
                    {
                        if (wos.OrderDateTo.Length != 8)
                        {
                            lm.ResultStr = "Invalid parameter: orderDateTo";
                            throw new Exception(lm.ResultStr);
                        }
                        wos.OrderDateTo = string.Format("{0}-{1}-{2}", wos.OrderDateTo.Substring(0, 4), wos.OrderDateTo.Substring(4, 2), wos.OrderDateTo.Substring(6));
                    }

                    // The business layer returns its rows as a JSON string and reports problems
                    // through Msg rather than by throwing.
                    B_WorkOrder bll = new B_WorkOrder(wom);
                    string worklist = bll.GetWorkOrder(wos);
                    // Any non-blank Msg is treated as failure, and the returned list is discarded
                    // even if it holds rows.
                    if (!string.IsNullOrWhiteSpace(bll.Msg))
                    {
                        lm.ResultStr = bll.Msg;
                        throw new Exception(lm.ResultStr);
                    }
                    else
                    {
                        ReturnDataModel<WorkOrder> returnModel = new ReturnDataModel<WorkOrder>();
                        returnModel.success = 1;
                        returnModel.rtnmsg = "ok";
                        // If the returned text deserializes to null, for example the JSON literal
                        // null, the client still receives an empty array rather than null.
                        returnModel.rtndata = JsonConvert.DeserializeObject<List<WorkOrder>>(worklist) ?? new List<WorkOrder>();

                        s = JsonConvert.SerializeObject(returnModel);
                    }
                }
                // Reached only when no exception occurred, so the log entry is marked successful
                // only for a completed query.
                lm.IsSuccess = true;

            }
            catch (Exception ex)
            {
                // Ensures the log holds the message even for exceptions thrown outside the
                // validation branches, such as from the business layer or deserialization.
                lm.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike, writing one log line per call to this method.
                List<string> llst = new List<string>();
                llst.Add(JsonConvert.SerializeObject(lm));
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);
            }
        }

        /// <summary>
        /// Queries weighing records for one machine, optionally filtered by work order, formula
        /// code and a weigh-time range given as 14-digit yyyyMMddHHmmss text. It follows the same
        /// validate, call, check Msg and wrap sequence as GetWorkOrder.
        /// </summary>
        private void GetWeighingRecord(HttpContext hc, ref string s)
        {
            LogModel lm = new LogModel();
            try
            {
                lm.ActionName = "GetWeighingRecord";
                lm.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                string pCorp = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                string pMachineId = hc.Request.QueryString["machineId"];

                lm.Params = string.Format("Corp:{0},MachineId:{1}", pCorp, pMachineId);
                int machineID = 0;
                if (string.IsNullOrEmpty(pMachineId))
                {
                    lm.ResultStr = "Missing parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }

                if (!int.TryParse(pMachineId, out machineID))
                {
                    lm.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }
                else
                {
                    WeighingRecordSearchModel wrs = new WeighingRecordSearchModel();
                    wrs.Corp = pCorp;
                    wrs.MachineID = machineID;
                    wrs.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                    wrs.FormulaCode = hc.Request.QueryString["formulaCode"];
                    wrs.WeighTimeFrom = hc.Request.QueryString["weighTimeFrom"];
                    wrs.WeighTimeTo = hc.Request.QueryString["weighTimeTo"];

                    // Logged before the weigh times are reformatted, so the raw 14-character text
                    // is what appears in the log.
                    lm.Params = JsonConvert.SerializeObject(wrs);
                    if (!string.IsNullOrEmpty(wrs.WeighTimeFrom))
                    {
                        // Cut into fixed slices: "12345678901234" becomes "1234-56-78 90:12:34".
                        // Only the length is checked, not the characters.
                        if (wrs.WeighTimeFrom.Length != 14)
                        {
                            lm.ResultStr = "Invalid parameter: weighTimeFrom";
                            throw new Exception(lm.ResultStr);
                        }
                        wrs.WeighTimeFrom = string.Format("{0}-{1}-{2} {3}:{4}:{5}", wrs.WeighTimeFrom.Substring(0, 4), wrs.WeighTimeFrom.Substring(4, 2), wrs.WeighTimeFrom.Substring(6,2),
                                wrs.WeighTimeFrom.Substring(8, 2), wrs.WeighTimeFrom.Substring(10, 2), wrs.WeighTimeFrom.Substring(12));
                    }

                    if (!string.IsNullOrEmpty(wrs.WeighTimeTo))
                    {
                        if (wrs.WeighTimeTo.Length != 14)
                        {
                            lm.ResultStr = "Invalid parameter: weighTimeTo";
                            throw new Exception(lm.ResultStr);
                        }
                        wrs.WeighTimeTo = string.Format("{0}-{1}-{2} {3}:{4}:{5}", wrs.WeighTimeTo.Substring(0,4), wrs.WeighTimeTo.Substring(4,2), wrs.WeighTimeTo.Substring(6,2),
                                    wrs.WeighTimeTo.Substring(8, 2), wrs.WeighTimeTo.Substring(10,2), wrs.WeighTimeTo.Substring(12));
                    }
                    // Unlike B_WorkOrder, this business class is built without a model; plant and
                    // machine travel only in the search model.
                    B_WeighingRecord bll = new B_WeighingRecord();
                    string recordlist = bll.GetWeighingRecord(wrs);
                    if (!string.IsNullOrWhiteSpace(bll.Msg))
                    {
                        lm.ResultStr = bll.Msg;
                        throw new Exception(lm.ResultStr);
                    }
                    else
                    {
                        ReturnDataModel<WeighingRecord> returnModel = new ReturnDataModel<WeighingRecord>();
                        returnModel.success = 1;
                        returnModel.rtnmsg = "ok";
                        // The same null-to-empty-list rule as the other queries, so rtndata is
                        // always an array on success.
                        returnModel.rtndata = JsonConvert.DeserializeObject<List<WeighingRecord>>(recordlist) ?? new List<WeighingRecord>();

                        s = JsonConvert.SerializeObject(returnModel);
                    }
                }
                lm.IsSuccess = true;

            }
            catch (Exception ex)
            {
                lm.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> llst = new List<string>();
                llst.Add(JsonConvert.SerializeObject(lm));
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);
            }
        }

        /// <summary>
        /// Queries alarm log entries for one machine, optionally limited by alarm group and a
        /// 14-digit alarm-time range. It validates, calls B_Alarm and wraps the result in the same
        /// way as the other queries.
        /// </summary>
        private void GetAlarmLog(HttpContext hc, ref string s)
        {
            LogModel lm = new LogModel();
            try
            {
                lm.ActionName = "GetAlarmLog";
                lm.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                string pCorp = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                string pMachineId = hc.Request.QueryString["machineId"];

                lm.Params = string.Format("Corp:{0},MachineId:{1}", pCorp, pMachineId);

                int machineID = 0;
                if (string.IsNullOrEmpty(pMachineId))
                {
                    lm.ResultStr = "Missing parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }

                if (!int.TryParse(pMachineId, out machineID))
                {
                    lm.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }
                else
                {
                    AlarmLogSearchModel alos = new AlarmLogSearchModel();
                    alos.Corp = pCorp;
                    alos.MachineID = machineID;
                    // The alarm group is passed through as given; a missing value leaves it null.
                    alos.AlarmGroup = hc.Request.QueryString["alarmGroup"];
                    alos.AlarmTimeFrom = hc.Request.QueryString["alarmTimeFrom"];
                    alos.AlarmTimeTo = hc.Request.QueryString["alarmTimeTo"];

                    lm.Params = JsonConvert.SerializeObject(alos);
                    if (!string.IsNullOrEmpty(alos.AlarmTimeFrom))
                    {
                        // Same 14-character rule and slicing as the weigh times: "12345678901234"
                        // becomes "1234-56-78 90:12:34".
                        if (alos.AlarmTimeFrom.Length != 14)
                        {
                            lm.ResultStr = "Invalid parameter: alarmTimeFrom";
                            throw new Exception(lm.ResultStr);
                        }
                        alos.AlarmTimeFrom = string.Format("{0}-{1}-{2} {3}:{4}:{5}", alos.AlarmTimeFrom.Substring(0, 4), alos.AlarmTimeFrom.Substring(4, 2), alos.AlarmTimeFrom.Substring(6, 2),
                                alos.AlarmTimeFrom.Substring(8, 2), alos.AlarmTimeFrom.Substring(10, 2), alos.AlarmTimeFrom.Substring(12));
                    }

                    if (!string.IsNullOrEmpty(alos.AlarmTimeTo))
                    {
                        if (alos.AlarmTimeTo.Length != 14)
                        {
                            lm.ResultStr = "Invalid parameter: alarmTimeTo";
                            throw new Exception(lm.ResultStr);
                        }
                        alos.AlarmTimeTo = string.Format("{0}-{1}-{2} {3}:{4}:{5}", alos.AlarmTimeTo.Substring(0, 4), alos.AlarmTimeTo.Substring(4, 2), alos.AlarmTimeTo.Substring(6, 2),
                                alos.AlarmTimeTo.Substring(8, 2), alos.AlarmTimeTo.Substring(10, 2), alos.AlarmTimeTo.Substring(12));
                    }


                    B_Alarm bll = new B_Alarm();
                    string alarmlist = bll.GetAlarmLog(alos);
                    // A non-blank Msg from B_Alarm becomes the exception message and so the
                    // client's rtnmsg.
                    if (!string.IsNullOrWhiteSpace(bll.Msg))
                    {
                        lm.ResultStr = bll.Msg;
                        throw new Exception(lm.ResultStr);
                    }
                    else
                    {
                        ReturnDataModel<AlarmLog> returnModel = new ReturnDataModel<AlarmLog>();
                        returnModel.success = 1;
                        returnModel.rtnmsg = "ok";
                        returnModel.rtndata = JsonConvert.DeserializeObject<List<AlarmLog>>(alarmlist) ?? new List<AlarmLog>();

                        s = JsonConvert.SerializeObject(returnModel);
                    }
                }
                lm.IsSuccess = true;

            }
            catch (Exception ex)
            {
                lm.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> llst = new List<string>();
                llst.Add(JsonConvert.SerializeObject(lm));
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);
            }
        }

        /// <summary>
        /// Queries material consumption for one machine, optionally by work order and material
        /// number. The consTime bounds use the 8-digit date form, not the 14-digit time form,
        /// despite their names.
        /// </summary>
        private void GetMaterialConsumption(HttpContext hc, ref string s)
        {
            LogModel lm = new LogModel();
            try
            {
                lm.ActionName = "GetMaterialConsumption";
                lm.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                string pCorp = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                string pMachineId = hc.Request.QueryString["machineId"];

                lm.Params = string.Format("Corp:{0},MachineId:{1}", pCorp, pMachineId);
                int machineID = 0;
                if (string.IsNullOrEmpty(pMachineId))
                {
                    lm.ResultStr = "Missing parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }

                if (!int.TryParse(pMachineId, out machineID))
                {
                    lm.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }
                else
                {
                    MaterialConsumptionSearchModel mcs = new MaterialConsumptionSearchModel();
                    mcs.Corp = pCorp;
                    mcs.MachineID = machineID;
                    mcs.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                    mcs.MaterialNo = hc.Request.QueryString["materialNo"];
                    mcs.ConsTimeFrom = hc.Request.QueryString["consTimeFrom"];
                    mcs.ConsTimeTo = hc.Request.QueryString["consTimeTo"];

                    lm.Params = JsonConvert.SerializeObject(mcs);
                    if (!string.IsNullOrEmpty(mcs.ConsTimeFrom))
                    {
                        // Eight characters are required: "12345678" becomes "1234-56-78"; a
                        // 14-character time value is rejected here.
                        if (mcs.ConsTimeFrom.Length != 8)
                        {
                            lm.ResultStr = "Invalid parameter: consTimeFrom";
                            throw new Exception(lm.ResultStr);
                        }
                        mcs.ConsTimeFrom = string.Format("{0}-{1}-{2}", mcs.ConsTimeFrom.Substring(0, 4), mcs.ConsTimeFrom.Substring(4, 2), mcs.ConsTimeFrom.Substring(6));
                    }
                    if (!string.IsNullOrEmpty(mcs.ConsTimeTo))
                    {
                        if (mcs.ConsTimeTo.Length != 8)
                        {
                            lm.ResultStr = "Invalid parameter: consTimeTo";
                            throw new Exception(lm.ResultStr);
                        }
                        mcs.ConsTimeTo = string.Format("{0}-{1}-{2}", mcs.ConsTimeTo.Substring(0, 4), mcs.ConsTimeTo.Substring(4, 2), mcs.ConsTimeTo.Substring(6));

                    }

                    // Built without a model; the search model carries all the filters.
                    B_MaterialConsumption bll = new B_MaterialConsumption();
                    string consumptionlist = bll.GetMaterialConsumption(mcs);
                    if (!string.IsNullOrWhiteSpace(bll.Msg))
                    {
                        lm.ResultStr = bll.Msg;
                        throw new Exception(lm.ResultStr);
                    }
                    else
                    {
                        ReturnDataModel<MaterialConsumption> returnModel = new ReturnDataModel<MaterialConsumption>();
                        returnModel.success = 1;
                        returnModel.rtnmsg = "ok";
                        // An empty array is returned when the business layer's text deserializes
                        // to null.
                        returnModel.rtndata = JsonConvert.DeserializeObject<List<MaterialConsumption>>(consumptionlist) ?? new List<MaterialConsumption>();

                        s = JsonConvert.SerializeObject(returnModel);
                    }
                }
                lm.IsSuccess = true;

            }
            catch (Exception ex)
            {
                lm.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> llst = new List<string>();
                llst.Add(JsonConvert.SerializeObject(lm));
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);
            }
        }

        /// <summary>
        /// Queries process data for one machine and one batch. Unlike the other queries, it has a
        /// second required integer parameter and no date filters.
        /// </summary>
        private void GetProcessData(HttpContext hc, ref string s)
        {
            LogModel lm = new LogModel();
            try
            {
                lm.ActionName = "GetProcessData";
                lm.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                string pCorp = string.IsNullOrEmpty(hc.Request.QueryString["plant"]) ? "A1" : hc.Request.QueryString["plant"];
                string pMachineId = hc.Request.QueryString["machineId"];
                // Read before validation so the first log value records the batch text even when
                // machineId is missing.
                string pOrderBatch = hc.Request.QueryString["batch"];


                lm.Params = string.Format("Corp:{0},MachineId:{1},Batch:{2}", pCorp, pMachineId, pOrderBatch);

                int machineID = 0;
                if (string.IsNullOrEmpty(pMachineId))
                {
                    lm.ResultStr = "Missing parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }

                // No else branch here, so a valid machineId falls through to the batch checks
                // below.
                if (!int.TryParse(pMachineId, out machineID))
                {
                    lm.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(lm.ResultStr);
                }

                int orderBatch = 0;
                if (string.IsNullOrEmpty(pOrderBatch))
                {
                    lm.ResultStr = "Missing parameter: batch";
                    throw new Exception(lm.ResultStr);
                }

                // The same int.TryParse rules as machineId apply: non-numeric or out-of-range text
                // such as "99999999999" is rejected.
                if (!int.TryParse(pOrderBatch, out orderBatch))
                {
                    lm.ResultStr = "Invalid parameter: batch";
                    throw new Exception(lm.ResultStr);
                }
                else
                {
                    ProcessDataSearchModel pds = new ProcessDataSearchModel();
                    pds.Corp = pCorp;
                    pds.MachineID = machineID;
                    pds.WorkOrderNo = hc.Request.QueryString["workOrderNo"];
                    // The parsed batch number goes into the search model; workOrderNo stays
                    // optional and may be null.
                    pds.OrderBatch = orderBatch;

                    lm.Params = JsonConvert.SerializeObject(pds);

                    B_ProcessData bll = new B_ProcessData();
                    string processlist = bll.GetProcessData(pds);
                    if (!string.IsNullOrWhiteSpace(bll.Msg))
                    {
                        lm.ResultStr = bll.Msg;
                        throw new Exception(lm.ResultStr);
                    }
                    else
                    {
                        ReturnDataModel<ProcessData> returnModel = new ReturnDataModel<ProcessData>();
                        returnModel.success = 1;
                        returnModel.rtnmsg = "ok";
                        // Null deserialization again yields an empty list, so a successful call
                        // always returns an array.
                        returnModel.rtndata = JsonConvert.DeserializeObject<List<ProcessData>>(processlist) ?? new List<ProcessData>();

                        s = JsonConvert.SerializeObject(returnModel);
                    }
                }
                lm.IsSuccess = true;

            }
            catch (Exception ex)
            {
                lm.ResultStr = ex.Message;
                // Rethrown so ProcessRequest builds the error body; this method's finally has
                // still logged the attempt.
                throw ex;
            }
            finally
            {
                List<string> llst = new List<string>();
                llst.Add(JsonConvert.SerializeObject(lm));
                Log.GetIns().WriteReadmeLog(llst, Log.LogType.ReadMeLog);
            }
        }

        /// <summary>
        /// False, so ASP.NET does not reuse one instance across requests; the handler keeps all its
        /// state in locals.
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
