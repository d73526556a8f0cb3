using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebAPI.Tests
{
    /// <summary>
    /// Runs start.sh on test ports for the whole run, and talks to the sites as a plant's systems
    /// and the weighing machine do: HTTP for the API, rows straight into a site's database.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const int AwsPort = 18080;
        public const int QuaritixPort = 18081;

        public readonly string Root;
        /// <summary>
        /// A machine of this run alone, so the rows of earlier runs don't show in its queries.
        /// </summary>
        public readonly int MachineId = new Random().Next(100000, 999999);
        private readonly Process _Server;
        private readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromMinutes(3) };

        public SiteFixture()
        {
            Root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "start.sh")))
            {
                Root = Path.GetDirectoryName(Root);
            }
            ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root };
            info.Environment["AWS_PORT"] = AwsPort.ToString();
            info.Environment["QUARITIX_PORT"] = QuaritixPort.ToString();
            _Server = Process.Start(info);
            DateTime deadline = DateTime.Now.AddMinutes(5);
            foreach (string url in new[] { Url(AwsPort, "Handler1.ashx", ""), Url(QuaritixPort, "GetData.ashx", "") })
            {
                while (true)
                {
                    try
                    {
                        _Client.GetStringAsync(url).Wait();
                        break;
                    }
                    catch (Exception) when (DateTime.Now < deadline && !_Server.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        private static string Url(int port, string handler, string query)
        {
            return string.Format("http://127.0.0.1:{0}/api/{1}?{2}", port, handler, query);
        }

        public string PostText(int port, string handler, string body)
        {
            HttpResponseMessage response = _Client.PostAsync(Url(port, handler, ""), new StringContent(body, Encoding.UTF8)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public JObject Post(int port, string handler, object body)
        {
            return JObject.Parse(PostText(port, handler, JObject.FromObject(body).ToString()));
        }

        public string GetText(int port, string handler, string query)
        {
            return _Client.GetStringAsync(Url(port, handler, query)).Result;
        }

        public JObject Get(int port, string handler, string query)
        {
            return JObject.Parse(GetText(port, handler, query));
        }

        public string SitePath(int port, string path)
        {
            return Path.Combine(Root, port == AwsPort ? "AWS.WebAPI" : "QUARITIX.WebAPI", path);
        }

        /// <summary>
        /// Runs SQL on a site's database; parameters are @p0, @p1, ... in the order given.
        /// Returns the first column of the first row, or null.
        /// </summary>
        public object Sql(int port, string sql, params object[] values)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + SitePath(port, "App_Data/AutoScale.db")))
            {
                conn.Open();
                SqliteCommand cmd = new SqliteCommand(sql, conn);
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Writes a weighing record as the weighing machine does.
        /// </summary>
        public void AddWeighingRecord(int port, string workOrderNo, string materialNo, string barcode, int batch, double actualWeight, string weighTime)
        {
            Sql(port, "INSERT INTO WeighingRecord VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                "A1", MachineId, workOrderNo, "F1", batch, materialNo, barcode, 2.5, actualWeight, weighTime);
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + _Server.Id).WaitForExit();
            if (!_Server.WaitForExit(20000))
            {
                _Server.Kill(true);
            }
        }
    }

    [CollectionDefinition("Sites")]
    public class SitesCollection : ICollectionFixture<SiteFixture>
    {
    }
}
