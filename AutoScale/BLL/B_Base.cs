/*
 * Wraps SqliteHelper so that database errors never reach the caller. Failures come back as false
 * or an empty string, with the reason in Msg.
 */
using System;
using AutoScale.DAL;

namespace AutoScale.BLL
{
    /// <summary>
    /// 业务类的基类：失败时返回 false 或空字符串，原因放在 Msg
    /// </summary>
    public abstract class B_Base
    {
        /// <summary>
        /// 失败原因；成功时为空
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 执行一条写入 SQL；没有行受影响时返回 false，Msg 为 notFoundMsg
        /// </summary>
        protected bool Write(string sql, object param, string notFoundMsg)
        {
            try
            {
                // Cleared first, so a message from an earlier call on the same object does not
                // survive a success.
                Msg = string.Empty;
                if (SqliteHelper.ExecuteNonQuery(sql, param) > 0)
                {
                    return true;
                }
                // Zero affected rows covers both a missing key on update or delete and a guarded
                // insert that met a duplicate. Callers therefore pass whichever message fits.
                Msg = notFoundMsg;
                return false;
            }
            catch (Exception ex)
            {
                Msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 执行查询，返回结果行的 JSON 数组
        /// </summary>
        protected string Query(string sql, object param)
        {
            try
            {
                Msg = string.Empty;
                return SqliteHelper.QueryJson(sql, param);
            }
            catch (Exception ex)
            {
                Msg = ex.Message;
                // An empty string marks failure, while a query with no matching rows returns "[]".
                return string.Empty;
            }
        }
    }
}
