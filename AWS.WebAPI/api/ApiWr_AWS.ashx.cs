/*
 * Receives a JSON body over HTTP and creates, updates or deletes parts, material barcodes,
 * formulas and work orders through the matching business-layer classes. ProcessRequest reads and
 * decodes the body, picks an operation from its option field and passes the decoded text to one of
 * twelve private handlers, each of which parses it again into its own request model. Each handler
 * fills in a default plant, checks machineId, maps the request onto a domain model, calls the
 * business class and writes its reply into the shared msg string by reference. Each handler logs
 * in a finally block, and any exception it raises climbs back to ProcessRequest, which turns it
 * into an error reply and logs it again. ProcessRequest writes the reply from its own finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AutoScale;
using AutoScale.Model;
using AutoScale.BLL;
using AWS.WebAPI.ApiModel;
using System.Web;
using Common;
using Newtonsoft.Json;
using AutoScale.Model.WebAPI.AWS;
using AutoScale.BLL.AWS;

namespace AWS.WebAPI.api
{
    /// <summary>
    /// 料斗接口
    /// </summary>
    public class ApiWr_AWS : IHttpHandler
    {
        /// <summary>
        /// Entry point for each request. On every path (empty body, missing or unknown option, a
        /// handler's success, failure or exception), msg ends up holding one serialized
        /// ReturnDataModel2, and the finally block writes it. The class keeps no fields, so all
        /// per-request data lives in locals and in msg.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Starts empty, and each branch below replaces it. It is written out in the finally
            // block, so the early returns further down still send whatever they stored here.
            string msg = string.Empty;
            // The reply body is JSON text but is labelled as plain text, so callers must parse the
            // body themselves rather than rely on the content type.
            context.Response.ContentType = "text/plain";
            try
            {
                // An empty body gets a failure reply with success 0 before anything is parsed. The
                // return still runs the finally block, so that reply is sent.
                if (context.Request.InputStream.Length <= 0)
                {
                    msg = JsonConvert.SerializeObject(new ReturnDataModel2("Parameter is empty string or null",0));
                    return;
                }
                // The buffer is sized to the full body length so the whole request is read into
                // memory at once.
                byte[] btyArr = new byte[context.Request.InputStream.Length];
                context.Request.InputStream.Read(btyArr, 0, btyArr.Length);
                // Bytes are taken as UTF-8. The resulting text is then URL-decoded as a whole
                // before JSON parsing, so a percent-encoded body is accepted. Under the usual
                // decoding rules, %22 becomes a quote and a literal '+' anywhere in the text
                // becomes a space.
                string jsonStr = Encoding.UTF8.GetString(btyArr);
                jsonStr = System.Web.HttpContext.Current.Server.UrlDecode(jsonStr);
                // Only option is read into this type, and Json.NET ignores every other property
                // here. The handlers later read those properties again from the same jsonStr. A
                // body that is the JSON literal null yields a null object, so the next line
                // throws, and the catch block turns that into an error reply.
                ActionModel objAction = JsonConvert.DeserializeObject<ActionModel>(jsonStr);
                // A missing or empty option gets a failure reply, and no handler runs.
                if (string.IsNullOrEmpty(objAction.option))
                {
                    msg = JsonConvert.SerializeObject(new ReturnDataModel2("Missing parameter:option", 0));
                    return;
                }
                // The value is lower-cased before matching, so "AddParts", "ADDPARTS" and
                // "addparts" all reach AddParts. Each handler receives the decoded text rather
                // than the parsed ActionModel, and writes its reply into msg through the ref
                // parameter.
                switch (objAction.option.ToLower())
                {
                    case "addparts":
                        AddParts(context, jsonStr, ref msg);
                        break;
                    case "updateparts":
                        UpdateParts(context, jsonStr, ref msg);
                        break;
                    case "deleteparts":
                        DeleteParts(context, jsonStr, ref msg);
                        break;
                    case "addmaterialbarcode":
                        AddMaterialBarcode(context, jsonStr, ref msg);
                        break;
                    case "updatematerialbarcode":
                        UpdateMaterialBarcode(context, jsonStr, ref msg);
                        break;
                    case "deletematerialbarcode":
                        DeleteMaterialBarcode(context, jsonStr, ref msg);
                        break;
                    case "addformula":
                        AddFormula(context, jsonStr, ref msg);
                        break;
                    case "updateformula":
                        UpdateFormula(context, jsonStr, ref msg);
                        break;
                    case "deleteformula":
                        DeleteFormula(context, jsonStr, ref msg);
                        break;
                    case "addworkorder":
                        AddWorkOrder(context, jsonStr, ref msg);
                        break;
                    case "updateworkorder":
                        UpdateWorkOrder(context, jsonStr, ref msg);
                        break;
                    case "deleteworkorder":
                        DeleteWorkOrder(context, jsonStr, ref msg);
                        break;
                    // Any other value, for example "addpart", gets a failure reply. No handler
                    // runs, and nothing is logged for this request.
                    default:
                        msg = JsonConvert.SerializeObject(new ReturnDataModel2("Invalid parameter:option", 0));
                        break;
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown by handlers end up here, including their own validation
                // errors, so the caller sees the exception message with success 0. Example:
                // {"option":"addparts","plant":"A1"} with no machineId makes AddParts throw
                // "Missing parameter:machineId", and that text becomes the reply message.
                msg = JsonConvert.SerializeObject(new ReturnDataModel2(e.Message, 0));
                // This is a second log entry for the same failure. The handler's finally block has
                // already logged one under its own action name with the caller address and
                // parameters. This entry records only the message, under the action name
                // SystemError.
                LogModel logModel = new LogModel();
                logModel.ActionName = "SystemError";
                logModel.Remark = e.Message;
                List<string> list = new List<string>() { JsonConvert.SerializeObject(logModel) };
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
            finally
            {
                // Runs on every path, including both early returns and the catch, so one reply is
                // written per request.
                context.Response.Write(msg);
                // Ends ASP.NET pipeline processing for this request once the reply is written, so
                // the remaining pipeline events are skipped.
                context.ApplicationInstance.CompleteRequest();
            }
            
        }

        /// <summary>
        /// 新增工單
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void AddWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            // Adds a work order. The log model is filled step by step so the finally block can
            // record whatever is known when the method leaves, including the reason for a failure.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddWorkOrder";
                // The caller address comes from the REMOTE_ADDR server variable and is used only
                // for the log entry.
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                // The decoded request text is logged exactly as received, before plant or any
                // other default is applied.
                logModel.Params = jsonStr;

                // The same text is parsed again, this time into the work-order request model. The
                // option field used for routing is simply carried along and not used here.
                AutoScale.Model.WebAPI.AWS.WorkOrderApi apiWorkOrder = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.WorkOrderApi>(jsonStr);
                // A null or empty plant falls back to "A1", and that value is passed to the
                // business class as Corp.
                if (string.IsNullOrEmpty(apiWorkOrder.plant))
                {
                    apiWorkOrder.plant = "A1";
                }
                // machineId is nullable, so an absent field and a bad value produce different
                // messages. Absent gives "Missing parameter:machineId"; zero or a negative value,
                // checked next, gives "Invalid parameter:machineId". Both throw, so s is never set
                // and ProcessRequest builds the reply from the message.
                if (!apiWorkOrder.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiWorkOrder.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Request fields are renamed onto the domain model: plant→Corp,
                // formulaCode→ProductNo, workOrderDate→FormDate, batch→OrderBatchNum. B_WorkOrder
                // receives the model through its constructor, and its operation method takes no
                // arguments.
                B_WorkOrder bll = new B_WorkOrder(new AutoScale.Model.WorkOrderModel
                {
                    Corp = apiWorkOrder.plant,
                    MachineID = apiWorkOrder.machineId.Value,
                    WorkOrderNo = apiWorkOrder.workOrderNo,
                    ProductNo = apiWorkOrder.formulaCode,
                    FormDate = apiWorkOrder.workOrderDate,
                    OrderBatchNum = apiWorkOrder.batch
                });
                // If the business call returns false, its Msg becomes both the reply text (with
                // success 0) and the logged result. If it returns true, the reply is success 1
                // with "ok", and the log is marked successful.
                if (bll.AddWorkOrder())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                // Reached only when the business call returned without throwing, whether it
                // reported success or failure. This is the only place the handler sets s.
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                // Records the message, then rethrows so that ProcessRequest builds the error
                // reply. The finally block below still runs first and logs this message.
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                // Runs on success, failure and exception alike, so each call to this handler
                // writes exactly one log entry. When the handler throws, ProcessRequest adds its
                // SystemError entry after this one.
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 更新工單
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void UpdateWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            // Updates a work order. It uses the same request model, defaults and machineId checks
            // as AddWorkOrder; only the business call differs.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateWorkOrder";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.WorkOrderApi apiWorkOrder = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.WorkOrderApi>(jsonStr);
                if (string.IsNullOrEmpty(apiWorkOrder.plant))
                {
                    apiWorkOrder.plant = "A1";
                }
                if (!apiWorkOrder.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiWorkOrder.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // All six fields are mapped, as in AddWorkOrder. Fields the caller leaves out
                // reach B_WorkOrder with their default values rather than being skipped.
                B_WorkOrder bll = new B_WorkOrder(new AutoScale.Model.WorkOrderModel
                {
                    Corp = apiWorkOrder.plant,
                    MachineID = apiWorkOrder.machineId.Value,
                    WorkOrderNo = apiWorkOrder.workOrderNo,
                    ProductNo = apiWorkOrder.formulaCode,
                    FormDate = apiWorkOrder.workOrderDate,
                    OrderBatchNum = apiWorkOrder.batch
                });
                // The business object reports the outcome as a bool, with the failure text in Msg,
                // and that text is passed straight through to the reply.
                if (bll.UpdateWorkOrder())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 刪除工單
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void DeleteWorkOrder(HttpContext hc, string jsonStr, ref string s)
        {
            // Deletes a work order. It parses the smaller WorkOrderApi2 model but otherwise
            // follows the same plant default, machineId checks and logging as AddWorkOrder.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteWorkOrder";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.WorkOrderApi2 apiWorkOrder = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.WorkOrderApi2>(jsonStr);
                if (string.IsNullOrEmpty(apiWorkOrder.plant))
                {
                    apiWorkOrder.plant = "A1";
                }
                if (!apiWorkOrder.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiWorkOrder.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Only Corp, MachineID and WorkOrderNo are set, so these three values are all the
                // delete passes to the business class. The model's other properties are left
                // unassigned.
                B_WorkOrder bll = new B_WorkOrder(new AutoScale.Model.WorkOrderModel
                {
                    Corp = apiWorkOrder.plant,
                    MachineID = apiWorkOrder.machineId.Value,
                    WorkOrderNo = apiWorkOrder.workOrderNo
                });
                // On failure, the business class's Msg goes to both the reply and the log. On
                // success, the reply is "ok".
                if (bll.DeleteWorkOrder())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 新增配方
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void AddFormula(HttpContext hc, string jsonStr, ref string s)
        {
            // Adds a formula. It follows the same log, validate, map and call sequence as the
            // work-order handlers.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // The web-API FormulaModel is fully qualified because AutoScale.Model also has a
                // FormulaModel, which is used a few lines below as the domain type.
                AutoScale.Model.WebAPI.AWS.FormulaModel apiFormula = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.FormulaModel>(jsonStr);
                if (string.IsNullOrEmpty(apiFormula.plant))
                {
                    apiFormula.plant = "A1";
                }
                if (!apiFormula.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiFormula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }

                // The entry list is stored in FormulaEntrys as one JSON string, not as objects. A
                // list of two entries becomes a single JSON array text with two elements, and a
                // missing list serializes to the text "null".
                B_Formula bll = new B_Formula(new AutoScale.Model.FormulaModel
                {
                    Corp = apiFormula.plant,
                    MachineID = apiFormula.machineId.Value,
                    FormulaCode = apiFormula.formulaCode,
                    FormulaName = apiFormula.formulaName,
                    FormulaEntrys = JsonConvert.SerializeObject(apiFormula.FormulaEntryList)
                });
                // B_Formula, like B_WorkOrder, takes its model in the constructor and exposes a
                // parameterless operation.
                if (bll.AddFormula())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 更新配方
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void UpdateFormula(HttpContext hc, string jsonStr, ref string s)
        {
            // Updates a formula. It uses the same request model, defaults and checks as
            // AddFormula.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.FormulaModel apiFormula = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.FormulaModel>(jsonStr);
                if (string.IsNullOrEmpty(apiFormula.plant))
                {
                    apiFormula.plant = "A1";
                }
                if (!apiFormula.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiFormula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }

                // Same mapping as AddFormula, so the complete entry list is sent again as one JSON
                // string on each update.
                B_Formula bll = new B_Formula(new AutoScale.Model.FormulaModel
                {
                    Corp = apiFormula.plant,
                    MachineID = apiFormula.machineId.Value,
                    FormulaCode = apiFormula.formulaCode,
                    FormulaName = apiFormula.formulaName,
                    FormulaEntrys = JsonConvert.SerializeObject(apiFormula.FormulaEntryList)
                });
                // The reply and the log follow the business call's bool result and Msg, as in the
                // other handlers.
                if (bll.UpdateFormula())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 刪除配方
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void DeleteFormula(HttpContext hc, string jsonStr, ref string s)
        {
            // Deletes a formula. It parses the smaller FormulaModel2 request model.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteFormula";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.FormulaModel2 apiFormula = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.FormulaModel2>(jsonStr);
                if (string.IsNullOrEmpty(apiFormula.plant))
                {
                    apiFormula.plant = "A1";
                }
                if (!apiFormula.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiFormula.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Only Corp, MachineID and FormulaCode are set, so these three values are all that
                // is passed for the delete.
                B_Formula bll = new B_Formula(new AutoScale.Model.FormulaModel
                {
                    Corp = apiFormula.plant,
                    MachineID = apiFormula.machineId.Value,
                    FormulaCode = apiFormula.formulaCode
                });
                // On failure, the business class's Msg becomes the reply text with success 0.
                if (bll.DeleteFormula())
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 新增桶條碼
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void AddMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {
            // Adds a material barcode. The validation and logging steps match the other handlers.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                // The request type is named MaterialBacodeModel, which differs in spelling from
                // the domain type MaterialBarcodeModel used below.
                AutoScale.Model.WebAPI.AWS.MaterialBacodeModel apiMaterialBacode = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.MaterialBacodeModel>(jsonStr);
                if (string.IsNullOrEmpty(apiMaterialBacode.plant))
                {
                    apiMaterialBacode.plant = "A1";
                }
                if (!apiMaterialBacode.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiMaterialBacode.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // The local variable has the same name as its type. Fields are copied one by one,
                // with expirationDate→ExpDate. Unlike AddParts, unitBarcodeWeight is passed as
                // received, with no default applied here.
                var MaterialBarcodeModel = new MaterialBarcodeModel();
                MaterialBarcodeModel.Corp = apiMaterialBacode.plant;
                MaterialBarcodeModel.MachineID = apiMaterialBacode.machineId.Value;
                MaterialBarcodeModel.Barcode = apiMaterialBacode.barcode;
                MaterialBarcodeModel.MaterialNo = apiMaterialBacode.materialNo;
                MaterialBarcodeModel.UnitBarcodeWeight = apiMaterialBacode.unitBarcodeWeight;
                MaterialBarcodeModel.ExpDate = apiMaterialBacode.expirationDate;
                MaterialBarcodeModel.LotNo = apiMaterialBacode.lotNo;

                // Unlike the work-order and formula handlers, B_MaterialBarcode is created empty
                // and receives the model as an argument to its operation method.
                B_MaterialBarcode bll = new B_MaterialBarcode();
                if (bll.AddMaterialBarcode(MaterialBarcodeModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 更新桶條碼
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void UpdateMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {
            // Updates a material barcode. It uses the same request model and field mapping as
            // AddMaterialBarcode.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.MaterialBacodeModel apiMaterialBacode = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.MaterialBacodeModel>(jsonStr);
                if (string.IsNullOrEmpty(apiMaterialBacode.plant))
                {
                    apiMaterialBacode.plant = "A1";
                }
                if (!apiMaterialBacode.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiMaterialBacode.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Every field is copied as in the add, so the caller's values, including absent
                // ones, go to the update unchanged.
                var MaterialBarcodeModel = new MaterialBarcodeModel();
                MaterialBarcodeModel.Corp = apiMaterialBacode.plant;
                MaterialBarcodeModel.MachineID = apiMaterialBacode.machineId.Value;
                MaterialBarcodeModel.Barcode = apiMaterialBacode.barcode;
                MaterialBarcodeModel.MaterialNo = apiMaterialBacode.materialNo;
                MaterialBarcodeModel.UnitBarcodeWeight = apiMaterialBacode.unitBarcodeWeight;
                MaterialBarcodeModel.ExpDate = apiMaterialBacode.expirationDate;
                MaterialBarcodeModel.LotNo = apiMaterialBacode.lotNo;

                B_MaterialBarcode bll = new B_MaterialBarcode();
                // The result and the Msg text are handled as in every other handler.
                if (bll.UpdateMaterialBarcode(MaterialBarcodeModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// 刪除桶條碼
        /// </summary>
        /// <param name="hc"></param>
        /// <param name="jsonStr"></param>
        /// <param name="s"></param>
        private void DeleteMaterialBarcode(HttpContext hc, string jsonStr, ref string s)
        {
            // Deletes a material barcode. It parses the smaller MaterialBacodeModel2 request
            // model.
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteMaterialBarcode";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.MaterialBacodeModel2 apiMaterialBacode = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.MaterialBacodeModel2>(jsonStr);
                if (string.IsNullOrEmpty(apiMaterialBacode.plant))
                {
                    apiMaterialBacode.plant = "A1";
                }
                if (!apiMaterialBacode.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiMaterialBacode.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Only Corp, MachineID and Barcode are set on the model passed to the delete.
                var MaterialBarcodeModel = new MaterialBarcodeModel();
                MaterialBarcodeModel.Corp = apiMaterialBacode.plant;
                MaterialBarcodeModel.MachineID = apiMaterialBacode.machineId.Value;
                MaterialBarcodeModel.Barcode = apiMaterialBacode.barcode;

                B_MaterialBarcode bll = new B_MaterialBarcode();
                // On false, Msg becomes the reply and the log text. On true, the reply is "ok".
                if (bll.DeleteMaterialBarcode(MaterialBarcodeModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        #region  Parts
        /// <summary>
        /// Adds a part. It is the only handler that also sets fixed values regardless of the
        /// request: Units "kg", UsefulLife 0 and UnitBagWeight 0. Validation, logging and error
        /// flow match the other handlers.
        /// </summary>
        private void AddParts(HttpContext hc, String jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "AddParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.PartModel apiParts= JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.PartModel>(jsonStr);
                if (string.IsNullOrEmpty(apiParts.plant))
                {
                    apiParts.plant = "A1";
                }
                if (!apiParts.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);                   
                }
                if (apiParts.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                var partsModel = new PartsModel();
                partsModel.Corp = apiParts.plant;
                partsModel.MachineID = apiParts.machineId.Value;
                partsModel.PartNo = apiParts.partNo;
                partsModel.PartName = apiParts.partName;
                // A null or empty partClass becomes "5"; any other text is kept as given.
                partsModel.PartClass = string.IsNullOrEmpty(apiParts.partClass) ? "5" : apiParts.partClass;  //基本值:5
                // A missing weight becomes 0. Example: null gives 0, and 2.5 stays 2.5.
                partsModel.UnitBarcodeWeight = apiParts.unitBarcodeWeight == null ? decimal.Zero : apiParts.unitBarcodeWeight.Value;
                partsModel.Units = "kg";
                partsModel.UsefulLife = 0;
                partsModel.UnitBagWeight = decimal.Zero;

                // B_Parts, like B_MaterialBarcode, is created empty and receives the model as an
                // argument.
                B_Parts bll = new B_Parts();
                if (bll.AddParts(partsModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }
               
        /// <summary>
        /// Updates a part. PartClass and UnitBarcodeWeight get the same defaults as in AddParts.
        /// Units, UsefulLife and UnitBagWeight are not assigned here, so the model carries whatever
        /// PartsModel starts with.
        /// </summary>
        private void UpdateParts(HttpContext hc, String jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "UpdateParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.PartModel apiParts= JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.PartModel>(jsonStr);
                if (string.IsNullOrEmpty(apiParts.plant))
                {
                    apiParts.plant = "A1";
                }
                if (!apiParts.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiParts.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                var partsModel = new PartsModel();
                partsModel.Corp = apiParts.plant;
                partsModel.MachineID = apiParts.machineId.Value;
                partsModel.PartNo = apiParts.partNo;
                partsModel.PartName = apiParts.partName;
                // An omitted partClass on update also becomes "5", so "5" is sent rather than an
                // empty value.
                partsModel.PartClass = string.IsNullOrEmpty(apiParts.partClass) ? "5" : apiParts.partClass;  //基本值:5
                partsModel.UnitBarcodeWeight = apiParts.unitBarcodeWeight == null ? decimal.Zero : apiParts.unitBarcodeWeight.Value;

                B_Parts bll = new B_Parts();
                // The outcome is reported through the bool result and Msg, as in AddParts.
                if (bll.UpdateParts(partsModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        /// <summary>
        /// Deletes a part. It parses the smaller PartModel2 request model.
        /// </summary>
        private void DeleteParts(HttpContext hc, String jsonStr, ref string s)
        {
            LogModel logModel = new LogModel();
            ReturnDataModel2 returnData = new ReturnDataModel2();
            try
            {
                logModel.ActionName = "DeleteParts";
                logModel.IpAddr = hc.Request.ServerVariables["REMOTE_ADDR"];
                logModel.Params = jsonStr;

                AutoScale.Model.WebAPI.AWS.PartModel2 apiParts = JsonConvert.DeserializeObject<AutoScale.Model.WebAPI.AWS.PartModel2>(jsonStr);
                if (string.IsNullOrEmpty(apiParts.plant))
                {
                    apiParts.plant = "A1";
                }
                if (!apiParts.machineId.HasValue)
                {
                    logModel.ResultStr = "Missing parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                if (apiParts.machineId <= 0)
                {
                    logModel.ResultStr = "Invalid parameter:machineId";
                    throw new Exception(logModel.ResultStr);
                }
                // Only Corp, MachineID and PartNo are set on the model passed to the delete.
                var partsModel = new PartsModel();
                partsModel.Corp = apiParts.plant;
                partsModel.MachineID = apiParts.machineId.Value;
                partsModel.PartNo = apiParts.partNo;
                
                B_Parts bll = new B_Parts();
                // On failure, Msg is returned with success 0. On success, the reply is "ok".
                if (bll.DeleteParts(partsModel))
                {
                    returnData.success = 1;
                    returnData.rtnmsg = "ok";
                    logModel.IsSuccess = true;
                }
                else
                {
                    returnData.success = 0;
                    returnData.rtnmsg = bll.Msg;
                    logModel.ResultStr = bll.Msg;
                }
                s = JsonConvert.SerializeObject(returnData);
            }
            catch (Exception e)
            {
                logModel.ResultStr = e.Message;
                throw e;
            }
            finally
            {
                List<string> list = new List<string>();
                list.Add(JsonConvert.SerializeObject(logModel));
                Log.GetIns().WriteReadmeLog(list, Log.LogType.WRITER);
            }
        }

        #endregion

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing one.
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
    /// Minimal routing model that reads only option from the body. Every other property is ignored
    /// here and read again by the chosen handler from the same text.
    /// </summary>
    public class ActionModel
    {
        public string option { get; set; }
    }
}
