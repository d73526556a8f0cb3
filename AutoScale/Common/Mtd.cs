/*
 * Reads the line-side inventory's corp and machine number from appSettings on every get; this
 * class keeps no copy of its own.
 */
using System.Configuration;

namespace Common
{
    /// <summary>
    /// 站点设置（Web.config 的 appSettings）
    /// </summary>
    public static class Mtd
    {
        /// <summary>
        /// 线边库的厂别，物料和物料条码都记在它下面
        /// </summary>
        public static string LineInventoryCorp
        {
            // Null when the key is absent.
            get { return ConfigurationManager.AppSettings["LineInventoryCorp"]; }
        }

        /// <summary>
        /// 线边库的机台号
        /// </summary>
        public static int LineInventoryMachineID
        {
            // int.Parse throws if the key is missing or not a whole number, e.g. "A1".
            get { return int.Parse(ConfigurationManager.AppSettings["LineInventoryMachineID"]); }
        }
    }
}
