/*
 * Receives POSTed JSON commands and creates, updates or deletes parts, material barcodes, formulas
 * and work orders through the AutoScale business classes. ProcessRequest reads the whole body,
 * URL-decodes it and reads only its option field to choose one of twelve private handlers. It
 * passes the same decoded text on, so each handler deserializes the body again into its own
 * request type. Every handler fills a LogModel, defaults or validates fields, copies them into a
 * business model, calls one business method and serializes a ReturnDataModel2 into the shared
 * reply string through its ref parameter. Each handler logs its own entry in finally and rethrows
 * failures; ProcessRequest turns any exception into a success 0 reply, logs a SystemError entry
 * and writes the response once in its own finally.
 */
using AutoScale.BLL.QUARITIX;
using AutoScale.Model;
using AutoScale.Model.WebAPI.QUARITIX;
using QUARITIX.WebAPI.ApiModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace QUARITIX.WebAPI.api
{
    /// <summary>
    /// WriteData 的摘要说明
    /// </summary>
    public class WriteData : IHttpHandler
    {

        /// <summary>
        /// rtnStr collects the reply from whichever branch runs and is written only in finally, so
        /// the early return, the normal paths and any exception all produce exactly one body.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string rtnStr = string.Empty;
            // The body written is JSON text even though the declared content type is plain text.
            context.Response.ContentType = "text/plain";
            try
            {
                // A zero-length body skips all parsing and gets the "Parameter is empty string or
                // null" reply from the else branch.
                if (context.Request.InputStream.Length > 0)
                {
                    // The buffer is sized from the stream's Length and filled by a single Read
                    // call, then decoded as UTF-8.
                    byte[] postBytes = new byte[context.Request.InputStream.Length];
                    context.Request.InputStream.Read(postBytes, 0, postBytes.Length);
                    string jsonStr = Encoding.UTF8.GetString(postBytes);
                    // URL-decoding happens before any JSON parsing, so a percent-escaped body is
                    // accepted. Every handler parses and logs this decoded string, not the raw
                    // bytes.
                    jsonStr = HttpContext.Current.Server.UrlDecode(jsonStr);

                    // Only option is read here, and Json.NET ignores the body's other members by
                    // default. A body that is the JSON literal null yields a null actionInfo, and
                    // the next line then throws into the catch below.
                    ActionModel actionInfo = JsonConvert.DeserializeObject<ActionModel>(jsonStr);

                    // A missing or empty option returns early; the return still runs finally,
                    // which writes this reply.
                    if (string.IsNullOrEmpty(actionInfo.option))
                    {
                        rtnStr = JsonConvert.SerializeObject(new ReturnDataModel2("Missing parameter:option", 0));
                        return;
                    }

                    // Matching goes through ToLower, so "AddParts" and "ADDPARTS" both reach
                    // AddParts. Any other value, including " addparts" with a leading space, falls
                    // to default.
                    switch (actionInfo.option.ToLower())
                    {
                        case "addparts":
                            // Each handler gets the context for the client address, the full
                            // decoded body, and rtnStr by ref, which it sets only when it finishes
                            // without an exception.
                            AddParts(context, jsonStr, ref rtnStr);
                            break;
                        case "updateparts":
                            UpdateParts(context, jsonStr, ref rtnStr);
                            break;
                        case "deleteparts":
                            DeleteParts(context, jsonStr, ref rtnStr);
                            break;
                        case "addmaterialbarcode":
                            AddMaterialBarcode(context, jsonStr, ref rtnStr);
                            break;
                        case "updatematerialbarcode":
                            UpdateMaterialBarcode(context, jsonStr, ref rtnStr);
                            break;
                        case "deletematerialbarcode":
                            DeleteMaterialBarcode(context, jsonStr, ref rtnStr);
                            break;
                        case "addformula":
                            AddFormula(context, jsonStr, ref rtnStr);
                            break;
                        case "updateformula":
                            UpdateFormula(context, jsonStr, ref rtnStr);
                            break;
                        case "deleteformula":
                            DeleteFormula(context, jsonStr, ref rtnStr);
                            break;
                        case "addworkorder":
                            AddWorkOrder(context, jsonStr, ref rtnStr);
                            break;
                        case "updateworkorder":
                            UpdateWorkOrder(context, jsonStr, ref rtnStr);
                            break;
                        case "deleteworkorder":
                            DeleteWorkOrder(context, jsonStr, ref rtnStr);
                            break;
                        default:
                            rtnStr = JsonConvert.SerializeObject(new ReturnDataModel2("Invalid parameter:option", 0));
                            break;
                    }
                }
                else
                {
                    // Reached when the request stream has length zero.
                    rtnStr = JsonConvert.SerializeObject(new ReturnDataModel2("Parameter is empty string or null", 0));
                }

            }
            catch (Exception ex)
            {
                // Catches parse errors, validation failures rethrown by a handler, and
                // business-layer exceptions. The exception message becomes rtnmsg with success 0;
                // a missing machineId, for example, replies with "Missing parameter:machineId".
                rtnStr = JsonConvert.SerializeObject(new ReturnDataModel2(ex.Message, 0));
                // This SystemError entry carries only the message. When the exception came from a
                // handler, that handler's finally has already logged an entry with IpAddr and
                // Params, so one failed call produces two log lines.
                LogModel logModel = new LogModel();
                logModel.ActionName = "SystemError";
                logModel.Remark = ex.Message;
                List<string> strList = new List<string>() { JsonConvert.SerializeObject(logModel) };
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);


            }
            finally
            {
                context.Response.Write(rtnStr);
                // CompleteRequest makes ASP.NET skip the remaining pipeline events after this
                // write and go straight to the end of the request.
                context.ApplicationInstance.CompleteRequest();
            }
        }

        #region 工单业务
        /// <summary>
        /// 工单业务
        /// </summary>
        #region 添加工单
        private void AddWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            // The log entry starts with IsSuccess false and ResultStr null, so it stays marked as
            // failed unless the business call returns true.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {

                logModel.ActionName = "AddWorkOrder";
                // REMOTE_ADDR is the address of the directly connected client as the server sees
                // it.
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // The whole body, option field included, is deserialized into WorkOrderApi; fields
                // it does not declare are ignored.
                WorkOrderApi workOrderModel = JsonConvert.DeserializeObject<WorkOrderApi>(jsonStr);

                // Defaults are filled before validation: an empty plant becomes A1 and an empty
                // LineNo becomes A, so a request with no line number passes the line check below.
                if (string.IsNullOrEmpty(workOrderModel.plant))
                {
                    workOrderModel.plant = "A1";
                }
                if (string.IsNullOrEmpty(workOrderModel.LineNo))
                {
                    workOrderModel.LineNo = "A";
                }

                // machineId is nullable: null is reported as missing, while 0 or a negative value
                // is reported as invalid. Each failure stores the message in ResultStr and throws,
                // leaving s unset.
                if (workOrderModel.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (workOrderModel.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // The comparison is case-sensitive, so "a" and "b" are rejected while "A" and "B"
                // pass. LineNo "C", for example, gives "Invalid parameter: lineNo".
                if (workOrderModel.LineNo != "A" && workOrderModel.LineNo != "B")
                {
                    logModel.ResultStr = "Invalid parameter: lineNo";
                    throw new Exception(logModel.ResultStr);
                }
                //添加工单
                B_WorkOrder workOrder = new B_WorkOrder(new WorkOrderModel() { Corp = workOrderModel.plant, MachineID = workOrderModel.machineId, WorkOrderNo = workOrderModel.workOrderNo, ProductNo = workOrderModel.formulaCode, FormDate = workOrderModel.workOrderDate, OrderBatchNum = workOrderModel.batch, LineNo = workOrderModel.LineNo });

                // The request fields are mapped onto WorkOrderModel (plant to Corp, formulaCode to
                // ProductNo, workOrderDate to FormDate, batch to OrderBatchNum). AddWorkOrder
                // reports its outcome as a bool, and on false its Msg becomes both the reply text
                // and the logged result.
                if (workOrder.AddWorkOrder())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = workOrder.Msg;
                    logModel.ResultStr = workOrder.Msg;
                }
                // s is assigned only here, after the business call. Any earlier throw leaves
                // rtnStr empty for ProcessRequest's catch to replace.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                // Storing the message lets the entry written in finally record why the call
                // failed; the exception then goes up to ProcessRequest.
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                // finally runs on success, on a false result and on an exception, so every call
                // that reaches the try logs one entry under the 配料远程调用 log type.
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);

            }
        }
        #endregion

        #region 修改工单
        /// <summary>
        /// Repeats AddWorkOrder's defaults, checks and field mapping; the only difference is that
        /// it calls UpdateWorkOrder on the business object.
        /// </summary>
        private void UpdateWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {

                logModel.ActionName = "UpdateWorkOrder";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                WorkOrderApi workOrderModel = JsonConvert.DeserializeObject<WorkOrderApi>(jsonStr);

                if (string.IsNullOrEmpty(workOrderModel.plant))
                {
                    workOrderModel.plant = "A1";
                }
                if (string.IsNullOrEmpty(workOrderModel.LineNo))
                {
                    workOrderModel.LineNo = "A";
                }
                // As in AddWorkOrder, LineNo has already been defaulted to A when these checks
                // run.
                if (workOrderModel.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (workOrderModel.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (workOrderModel.LineNo != "A" && workOrderModel.LineNo != "B")
                {
                    logModel.ResultStr = "Invalid parameter: lineNo";
                    throw new Exception(logModel.ResultStr);
                }

                //修改工单
                B_WorkOrder workOrder = new B_WorkOrder(new WorkOrderModel() { Corp = workOrderModel.plant, MachineID = workOrderModel.machineId, WorkOrderNo = workOrderModel.workOrderNo, ProductNo = workOrderModel.formulaCode, FormDate = workOrderModel.workOrderDate, OrderBatchNum = workOrderModel.batch, LineNo = workOrderModel.LineNo });
                // A false result passes the business layer's Msg back with success 0 instead of
                // throwing.
                if (workOrder.UpdateWorkOrder())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = workOrder.Msg;
                    logModel.ResultStr = workOrder.Msg;
                }

                // The reply is set only when no exception occurred; otherwise ProcessRequest's
                // catch supplies it.
                s = JsonConvert.SerializeObject(result);

            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 删除工单
        /// <summary>
        /// Reads WorkOrderApi2, which needs only plant, machineId and workOrderNo, so there is no
        /// LineNo default or check here.
        /// </summary>
        private void DeleteWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {

                logModel.ActionName = "DeleteWorkOrder";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                WorkOrderApi2 workOrderModel = JsonConvert.DeserializeObject<WorkOrderApi2>(jsonStr);

                if (string.IsNullOrEmpty(workOrderModel.plant))
                {
                    workOrderModel.plant = "A1";
                }

                // machineId follows the same rule as add and update: null is missing, zero or
                // below is invalid.
                if (workOrderModel.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (workOrderModel.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }

                //删除工单
                B_WorkOrder workOrder = new B_WorkOrder(new WorkOrderModel() { Corp = workOrderModel.plant, MachineID = workOrderModel.machineId, WorkOrderNo = workOrderModel.workOrderNo });
                // Only Corp, MachineID and WorkOrderNo are set on the model, and the other
                // WorkOrderModel members keep their initial values.
                if (workOrder.DeleteWorkOrder())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = workOrder.Msg;
                    logModel.ResultStr = workOrder.Msg;
                }

                // Success gives the reply {"success":1,"rtnmsg":"ok"}.
                s = JsonConvert.SerializeObject(result);


            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                // The delete is logged here whether it succeeded, returned false or threw.
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);

            }
        }
        #endregion
        #endregion

        #region 处方业务
        /// <summary>
        /// 处方业务
        /// </summary>
        #region 添加处方

        private void AddFormula(HttpContext hc, string jsonStr, ref string s)
        {
            // The request type AutoScale.Model.WebAPI.QUARITIX.FormulaModel differs from the
            // AutoScale.Model.FormulaModel handed to B_Formula. Both are written with full names
            // because both namespaces are imported.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.QUARITIX.FormulaModel formula = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.QUARITIX.FormulaModel>(jsonStr);
                // plant defaults to A1 and machineId must be present and positive; no other field
                // is checked before the business call.
                if (string.IsNullOrEmpty(formula.plant))
                {
                    formula.plant = "A1";
                }
                if (formula.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (formula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // FormulaEntryList is stored as one JSON string in FormulaEntrys, and if the list
                // is absent, Json.NET serializes it as the text null.
                B_Formula api = new B_Formula(new AutoScale.Model.FormulaModel() { Corp = formula.plant, MachineID = formula.machineId, FormulaCode = formula.formulaCode, FormulaName = formula.formulaName, FormulaEntrys = JsonConvert.SerializeObject(formula.FormulaEntryList) });
                // AddFormula reports a rejected formula by returning false with the reason in Msg,
                // and that text is sent back with success 0.
                if (api.AddFormula())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = api.Msg;
                    logModel.ResultStr = api.Msg;
                }

                // Reached only after the business call returned, whether with true or false.
                s = JsonConvert.SerializeObject(result);

            }
            catch (Exception ex)
            {
                // Validation messages are already in ResultStr; this line also covers
                // deserialization and business-layer exceptions.
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 修改处方
        /// <summary>
        /// Identical to AddFormula except for the UpdateFormula call, so the full entry list is
        /// sent again as a JSON string.
        /// </summary>
        private void UpdateFormula(HttpContext hc, string jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.QUARITIX.FormulaModel formula = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.QUARITIX.FormulaModel>(jsonStr);
                if (string.IsNullOrEmpty(formula.plant))
                {
                    formula.plant = "A1";
                }
                if (formula.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (formula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                B_Formula api = new B_Formula(new AutoScale.Model.FormulaModel() { Corp = formula.plant, MachineID = formula.machineId, FormulaCode = formula.formulaCode, FormulaName = formula.formulaName, FormulaEntrys = JsonConvert.SerializeObject(formula.FormulaEntryList) });

                // On false, the business layer's Msg is what the caller sees.
                if (api.UpdateFormula())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = api.Msg;
                    logModel.ResultStr = api.Msg;
                }

                // A false result still reaches this line, so the caller gets success 0 with a
                // message rather than an exception text.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 删除处方
        /// <summary>
        /// Reads FormulaModel2 for plant, machineId and formulaCode only; the entry list and name
        /// are not needed to delete.
        /// </summary>
        private void DeleteFormula(HttpContext hc, string jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // The same defaulting and machineId checks as add and update run on this smaller
                // type.
                FormulaModel2 formula = JsonConvert.DeserializeObject<FormulaModel2>(jsonStr);
                if (string.IsNullOrEmpty(formula.plant))
                {
                    formula.plant = "A1";
                }
                if (formula.machineId == null)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (formula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }

                // The model passed to B_Formula carries only Corp, MachineID and FormulaCode.
                B_Formula api = new B_Formula(new AutoScale.Model.FormulaModel() { Corp = formula.plant, MachineID = formula.machineId, FormulaCode = formula.formulaCode });
                if (api.DeleteFormula())
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = api.Msg;
                    logModel.ResultStr = api.Msg;
                }
                // Set only after DeleteFormula returned; a throw leaves the reply to
                // ProcessRequest.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                // One entry per delete request, recorded with the client address and full body.
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #endregion

        #region 物料条码业务
        /// <summary>
        /// 物料条码业务
        /// </summary>
        #region 添加物料条码
        private void AddMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {
            // Unlike formulas and work orders, corp and machine come from Common.Mtd rather than
            // the request, and no field is checked before the business call.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // Fields are copied one by one from the request shape into MaterialBarcodeModel,
                // with expirationDate going to ExpDate.
                MaterialBacodeModel materialBarcode = JsonConvert.DeserializeObject<MaterialBacodeModel>(jsonStr);
                MaterialBarcodeModel model = new MaterialBarcodeModel();
                model.Corp = Common.Mtd.LineInventoryCorp;
                model.MachineID = Common.Mtd.LineInventoryMachineID;
                model.Barcode = materialBarcode.barcode;
                model.MaterialNo = materialBarcode.materialNo;
                model.UnitBarcodeWeight = materialBarcode.unitBarcodeWeight;
                model.ExpDate = materialBarcode.expirationDate;
                model.LotNo = materialBarcode.lotNo;
                B_MaterialBarcode barcode = new B_MaterialBarcode();
                // The model is passed as an argument rather than through the constructor, and the
                // outcome comes back through the return value and Msg.
                if (barcode.AddMaterialBarcode(model))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = barcode.Msg;
                    logModel.ResultStr = barcode.Msg;
                }

                // A null or missing request field is passed through as is, and any rejection comes
                // from the business layer's Msg.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 修改物料条码
        private void UpdateMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {

            // Uses the same Common.Mtd corp and machine and the same field copying as
            // AddMaterialBarcode, then calls UpdateMaterialBarcode.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                MaterialBacodeModel materialBarcode = JsonConvert.DeserializeObject<MaterialBacodeModel>(jsonStr);
                MaterialBarcodeModel model = new MaterialBarcodeModel();
                model.Corp = Common.Mtd.LineInventoryCorp;
                model.MachineID = Common.Mtd.LineInventoryMachineID;
                model.Barcode = materialBarcode.barcode;
                model.MaterialNo = materialBarcode.materialNo;
                model.UnitBarcodeWeight = materialBarcode.unitBarcodeWeight;
                model.ExpDate = materialBarcode.expirationDate;
                model.LotNo = materialBarcode.lotNo;
                B_MaterialBarcode barcode = new B_MaterialBarcode();
                // A false result from the update is reported with success 0 and the business
                // layer's message.
                if (barcode.UpdateMaterialBarcode(model))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = barcode.Msg;
                    logModel.ResultStr = barcode.Msg;
                }

                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                // The rethrown exception reaches ProcessRequest, which answers with its message
                // and logs SystemError.
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 删除物料条码
        private void DeleteMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {
            // Only barcode is read from MaterialBacodeModel2; with the Common.Mtd corp and
            // machine, it forms the whole model passed for deletion.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                MaterialBacodeModel2 materialBarcode = JsonConvert.DeserializeObject<MaterialBacodeModel2>(jsonStr);
                MaterialBarcodeModel model = new MaterialBarcodeModel();
                model.Corp = Common.Mtd.LineInventoryCorp;
                model.MachineID = Common.Mtd.LineInventoryMachineID;
                model.Barcode = materialBarcode.barcode;
                B_MaterialBarcode barcode = new B_MaterialBarcode();
                // The rest of MaterialBarcodeModel is left at its initial values for the delete
                // call.
                if (barcode.DeleteMaterialBarcode(model))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = barcode.Msg;
                    logModel.ResultStr = barcode.Msg;
                }
                // The serialized reply holds only success and rtnmsg.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #endregion

        #region 物料业务
        /// <summary>
        /// 物料业务
        /// </summary>
        #region 添加物料
        private void AddParts(HttpContext hc, string jsonStr, ref string s)
        {
            // Adds a part under the Common.Mtd corp and machine, filling defaults where the
            // request leaves values out.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // The request shape is PartModel, and none of its fields is checked for presence
                // here.
                PartModel partInfo = JsonConvert.DeserializeObject<PartModel>(jsonStr);

                string corp = Common.Mtd.LineInventoryCorp;
                int machineid = Common.Mtd.LineInventoryMachineID;

                PartsModel parts = new PartsModel();
                parts.Corp = corp;
                parts.MachineID = machineid;
                parts.PartNo = partInfo.partNo;
                parts.PartName = partInfo.partName;
                // An empty partClass becomes "5", and a null unitBarcodeWeight becomes 0; a body
                // with only option and partNo yields PartClass "5" and UnitBarcodeWeight 0.
                parts.PartClass = string.IsNullOrEmpty(partInfo.partClass) ? "5" : partInfo.partClass;
                parts.UnitBarcodeWeight = partInfo.unitBarcodeWeight == null ? 0 : partInfo.unitBarcodeWeight.Value;
                // Units, UsefulLife and UnitBagWeight are fixed here whatever the request
                // contains.
                parts.Units = "kg";
                parts.UsefulLife = 0;
                parts.UnitBagWeight = 0;
                B_Parts part = new B_Parts();
                // AddParts reports its outcome through its return value, and Msg explains a false
                // result.
                if (part.AddParts(parts))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = part.Msg;
                    logModel.ResultStr = part.Msg;
                }

                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 修改物料
        private void UpdateParts(HttpContext hc, string jsonStr, ref string s)
        {
            // Applies the same partClass and unitBarcodeWeight defaults as AddParts but does not
            // set Units, UsefulLife or UnitBagWeight, so those keep whatever a new PartsModel
            // starts with.
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                PartModel partInfo = JsonConvert.DeserializeObject<PartModel>(jsonStr);
                string corp = Common.Mtd.LineInventoryCorp;
                int machineid = Common.Mtd.LineInventoryMachineID;

                PartsModel parts = new PartsModel();
                parts.Corp = corp;
                parts.MachineID = machineid;
                parts.PartNo = partInfo.partNo;
                parts.PartName = partInfo.partName;
                // An update without partClass therefore sends "5" rather than leaving the class
                // unchanged.
                parts.PartClass = string.IsNullOrEmpty(partInfo.partClass) ? "5" : partInfo.partClass;
                parts.UnitBarcodeWeight = partInfo.unitBarcodeWeight == null ? 0 : partInfo.unitBarcodeWeight.Value;
                B_Parts part = new B_Parts();
                if (part.UpdateParts(parts))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = part.Msg;
                    logModel.ResultStr = part.Msg;
                }

                // Not reached when deserialization or UpdateParts throws.
                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion

        #region 删除物料
        private void DeleteParts(HttpContext hc, string jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 result = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // partNo is the only request value placed on the model; Corp and MachineID come
                // from Common.Mtd.
                PartModel2 partInfo = JsonConvert.DeserializeObject<PartModel2>(jsonStr);
                string corp = Common.Mtd.LineInventoryCorp;
                int machineid = Common.Mtd.LineInventoryMachineID;
                PartsModel parts = new PartsModel();
                parts.Corp = corp;
                parts.MachineID = machineid;
                parts.PartNo = partInfo.partNo;
                B_Parts part = new B_Parts();
                // A false result sends the business layer's Msg back with success 0.
                if (part.DeleteParts(parts))
                {
                    result.success = 1;
                    result.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    result.success = 0;
                    result.rtnmsg = part.Msg;
                    logModel.ResultStr = part.Msg;
                }

                s = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                logModel.ResultStr = ex.Message;
                throw ex;
            }
            finally
            {
                List<string> strList = new List<string>();
                strList.Add(JsonConvert.SerializeObject(logModel));
                // Every part delete that reaches the try is logged here under the same log type as
                // the other handlers.
                Common.Log.GetIns().WriteReadmeLog(strList, Common.Log.LogType.配料远程调用);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this handler instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Used only to read option for dispatch before a handler parses the body again into its own
    /// type.
    /// </summary>
    public class ActionModel
    {
        public string option { get; set; }
    }
}
