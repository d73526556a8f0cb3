using System.Web;
using System.IO;
namespace AWS.WebAPI.api
{
    /// <summary>
    /// NorsanoIcApiTest 的摘要说明
    /// </summary>
    public class NorsanoIcApiTest : IHttpHandler
    {

        /// <summary>
        /// Returns the file ~/norsano.json as is. Encoding.Default is the server's ANSI code page,
        /// so the file must be saved in that encoding.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
           
            context.Response.ContentType = "text/plain";
            string sJsonPath = "~/norsano.json";
            sJsonPath = System.Web.HttpContext.Current.Server.MapPath(sJsonPath);
            // If the file is missing this throws, and the handler does not catch or log it.
            context.Response.Write(File.ReadAllText(sJsonPath, System.Text.Encoding.Default));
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
