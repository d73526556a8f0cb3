using System.Collections.Generic;
using System.Web;

namespace AWS.WebAPI.ApiModel
{
    /// <summary>
    /// Api返回值
    /// </summary>
    public class ReturnDataModel<T>
    {
        /// <summary>
        ///  成功标记【1成功0失败】
        /// </summary>
        public int success { get; set; }
        
        /// <summary>
        /// 成功或者失败的消息：ok  还是 出错信息
        /// </summary>

        public string rtnmsg { get; set; }

        /// <summary>
        /// 返回数据实体类
        /// </summary>
        public List<T> rtndata { get; set; }

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ReturnDataModel()
        {
            // rtndata starts as an empty list so the serialized JSON shows [] rather than null.
            rtndata = new List<T>();
        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="_msg">消息</param>
        /// <param name="_success">成功返回1  失败返回0</param>
        public ReturnDataModel(string _msg, int _success = 0)
        {
            // Defaults to 0, so new ReturnDataModel<string>("msg") is an error body with an empty
            // data list.
            success = _success;
            rtnmsg = _msg;
            rtndata = new List<T>();
        }
    }

    /// <summary>
    /// Same status and message envelope as ReturnDataModel, but without an rtndata field.
    /// </summary>
    public class ReturnDataModel2
    {
        /// <summary>
        ///  成功标记【1成功0失败】
        /// </summary>
        public int success { get; set; }
        /// <summary>
        /// 成功或者失败的消息：ok  还是 出错信息
        /// </summary>

        public string rtnmsg { get; set; }


        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ReturnDataModel2()
        {
        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="_msg">消息</param>
        /// <param name="_success">成功返回1  失败返回0</param>
        public ReturnDataModel2(string _msg, int _success = 0)
        {
            success = _success;
            rtnmsg = _msg;
        }
    }
}
