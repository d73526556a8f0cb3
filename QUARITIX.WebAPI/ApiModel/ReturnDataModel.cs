/*
 * Reply envelopes serialized to JSON: handlers set success to 1 or 0, rtnmsg carries "ok" or the
 * failure text, and the generic form adds a list that both of its constructors start empty.
 */
using System.Collections.Generic;

namespace QUARITIX.WebAPI.ApiModel
{
    public class ReturnDataModel<T>
    {
        public int success { get; set; }

        public string rtnmsg { get; set; }

        public List<T> rtndata { get; set; }

        public ReturnDataModel()
        {
            this.rtndata = new List<T>();
        }

        public ReturnDataModel(string _msg, int _success = 0)
        {
            this.success = _success;
            this.rtnmsg = _msg;
            this.rtndata = new List<T>();
        }

    }

    public class ReturnDataModel2
    {
        public int success { get; set; }

        public string rtnmsg { get; set; }

        public ReturnDataModel2()
        { 
       
        }

        /// <summary>
        /// _success defaults to 0, so passing only a message builds a failure reply.
        /// </summary>
        public ReturnDataModel2(string _msg, int _success = 0)
        {
            this.success = _success;
            this.rtnmsg = _msg;
        }
    }
}
