/*
 * Runs SQL against SQLite with parameters taken from an object's public properties, opening a new
 * connection for each call and closing it before returning. ExecuteNonQuery reports affected rows.
 * QueryJson turns each result row into a dictionary keyed by column name and serializes the list
 * to JSON.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

namespace AutoScale.DAL
{
    /// <summary>
    /// SQLite 数据访问：连接串取自 Web.config 的 connectionStrings["AutoScale"]；
    /// 参数取自对象的属性，每个属性 X 对应 SQL 里的 @X
    /// </summary>
    public static class SqliteHelper
    {
        private static SqliteCommand CreateCommand(SqliteConnection conn, string sql, object param)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            // Every public property becomes a parameter whether or not the SQL uses it, so
            // anonymous objects and models both work. param must not be null.
            foreach (PropertyInfo property in param.GetType().GetProperties())
            {
                // Null properties are sent as DBNull, which the IFNULL(@X, '') tests in the
                // queries treat as an absent filter.
                cmd.Parameters.AddWithValue("@" + property.Name, property.GetValue(param, null) ?? DBNull.Value);
            }
            return cmd;
        }

        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["AutoScale"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行 SQL，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(string sql, object param)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = CreateCommand(conn, sql, param))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询，返回结果行的 JSON 数组，列名即属性名
        /// </summary>
        public static string QueryJson(string sql, object param)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = CreateCommand(conn, sql, param))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Column aliases become JSON keys, and database NULL becomes JSON null.
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            // No rows gives "[]".
            return JsonConvert.SerializeObject(rows);
        }
    }
}
