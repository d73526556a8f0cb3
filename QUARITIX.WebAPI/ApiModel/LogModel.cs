namespace QUARITIX.WebAPI.ApiModel
{
    /// <summary>
    /// 操作记录
    /// </summary>
    public class LogModel
    {
        /// <summary>
        /// Every property here stays null until the caller sets it.
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string IpAddr { get; set; }

        /// <summary>
        /// 参数，记录json格式的传参
        /// </summary>
        public string Params { get; set; }

        /// <summary>
        /// 接口调用是否成功
        /// </summary>
        private bool _IsSuccess;
        /// <summary>
        /// 接口返回影响的结果集
        /// </summary>
        public string ResultStr { get; set; }

        /// <summary>
        /// 接口调用是否成功
        /// </summary>

        public bool IsSuccess
        {
            // Plain pass-through to _IsSuccess, which stays false until set, so an entry reads as
            // unsuccessful unless the caller marks it.
            get 
            { 
                return _IsSuccess; 
            }
            set 
            { 
                _IsSuccess = value; 
            }
        }

        /// <summary>
        /// 备注，记录系统错误
        /// </summary>
        public string Remark { get; set; }
    }
}
