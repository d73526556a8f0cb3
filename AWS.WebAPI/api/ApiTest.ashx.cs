/*
 * Reads the raw request body as UTF-8, URL-decodes it and logs it, then answers in plain text with
 * "ok". An empty body gets an error message instead. The finally block always writes the collected
 * log lines and the result text.
 */
using System;
using System.Web;
using AutoScale.BLL;
using AutoScale.Model;
using Common;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AWS.WebAPI.api
{
    public class ApiTest : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string strResult = string.Empty;
            context.Response.ContentType = "text/plain";


            List<string> logList = new List<string>();

            try
            {
                // An empty body returns early, but the finally block still logs the message and
                // writes it out.
                if (context.Request.InputStream.Length <= 0)
                {

                    strResult = "Parameter is empty string or null";
                    logList.Add(strResult);
                    return;

                }
                byte[] arrByte = new byte[context.Request.InputStream.Length];

                context.Request.InputStream.Read(arrByte, 0, arrByte.Length);
                string requestBody = System.Text.Encoding.UTF8.GetString(arrByte);
                // Turns percent-escapes and plus signs back into characters before logging.
                requestBody = System.Web.HttpContext.Current.Server.UrlDecode(requestBody);
                logList.Add(requestBody);


                strResult = "ok";
                return;
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.LogDefault);
                return;
            }
            finally
            {
                Log.GetIns().WriteReadmeLog(logList, Common.Log.LogType.LogDefault);

                context.Response.Write(strResult);
                // Skips the remaining pipeline events once the response is written.
                context.ApplicationInstance.CompleteRequest();
            }


        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
