using System.Web;

namespace AWS.WebAPI.ApiModel
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class LogModel
    {
        /// <summary>
        /// IsSuccess defaults to false, so any entry that never reaches the success path is logged
        /// as a failure.
        /// </summary>
        private bool _IsSuccess;
        /// <summary>
        /// 方法名
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Params { get; set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string ResultStr { get; set; }
        public bool IsSuccess { get { return _IsSuccess; } set { _IsSuccess = value; } }
        /// <summary>
        /// 请求IP
        /// </summary>
        public string IpAddr { get; set; }

        /// <summary>
        /// Used only for the SystemError entry written in ProcessRequest, where it holds the
        /// exception message.
        /// </summary>
        public string Remark { get; set; }
    }
}
