using System;
using System.Web;
using System.Web.UI;
using Common;

namespace AWS.WebAPI
{
    public class Global : System.Web.HttpApplication
    {

        /// <summary>
        /// No startup work is done here.
        /// </summary>
        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup

        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown

        }

        /// <summary>
        /// Left empty, so unhandled errors get default ASP.NET handling.
        /// </summary>
        void Application_Error(object sender, EventArgs e)
        {
        }
    }
}
