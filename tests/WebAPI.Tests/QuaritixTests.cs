/*
 * These tests drive the QUARITIX site over HTTP through the shared SiteFixture and check the
 * results from both sides. Writes go to WriteData.ashx and are then checked by reading the site's
 * SQLite database directly. Queries are tested the other way round: rows are seeded straight into
 * the database, or written through the API, and then read back from GetData.ashx. The fixture's
 * MachineId is random for each run and _Code is new for each test instance, so rows left by
 * earlier runs or other tests don't match.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebAPI.Tests
{
    /// <summary>
    /// The QUARITIX site: WriteData (writes) and GetData (queries).
    /// </summary>
    [Collection("Sites")]
    public class QuaritixTests
    {
        private const int Port = SiteFixture.QuaritixPort;
        /// <summary>
        /// The line inventory's plant and machine from the site's Web.config.
        /// </summary>
        private const string LineInventory = "Corp = 'A1' AND MachineID = 1";
        private readonly SiteFixture _Site;
        /// <summary>
        /// Parts and barcodes all go to the line inventory, so their codes are new each run.
        /// </summary>
        private readonly string _Code = Guid.NewGuid().ToString("N");

        public QuaritixTests(SiteFixture site)
        {
            _Site = site;
        }

        private JObject Write(object body)
        {
            return _Site.Post(Port, "WriteData.ashx", body);
        }

        /// <summary>
        /// Every query is limited to the fixture's machine. The reply must carry rtnmsg "ok" before
        /// its rtndata array is returned, so a failed query fails here rather than as a
        /// missing-array cast.
        /// </summary>
        private JArray Query(string option, string filters)
        {
            JObject reply = _Site.Get(Port, "GetData.ashx", string.Format("option={0}&machineId={1}&{2}", option, _Site.MachineId, filters));
            Assert.Equal("ok", (string)reply["rtnmsg"]);
            return (JArray)reply["rtndata"];
        }

        [Fact]
        public void Parts_AreFiledUnderTheLineInventory()
        {
            Assert.Equal(1, (int)Write(new { option = "addparts", partNo = _Code, partName = "Sugar" })["success"]);
            Assert.Equal(1, (int)Write(new { option = "updateparts", partNo = _Code, partName = "Salt", unitBarcodeWeight = 20 })["success"]);
            // SQLite's || operator joins the columns into one string, so one scalar checks three
            // fields. The weight was sent as the integer 20 but comes back as "20.0". No units
            // were sent, so the expected "kg" has to come from the site itself.
            Assert.Equal("Salt|20.0|kg", _Site.Sql(Port, "SELECT PartName || '|' || UnitBarcodeWeight || '|' || Units FROM Parts WHERE " + LineInventory + " AND PartNo = @p0", _Code));
            Assert.Equal(1, (int)Write(new { option = "deleteparts", partNo = _Code })["success"]);
            // This count leaves out LineInventory, so the row must be gone under every plant and
            // machine. Sql returns the boxed Int64 that COUNT(*) yields, which is why the expected
            // value is 0L and not 0.
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM Parts WHERE PartNo = @p0", _Code));
            // The delete must also be logged as a success in today's yyyyMMdd log file. Last picks
            // the newest line that names both DeleteParts and this run's code, and it throws if
            // there is no such line.
            Assert.Contains("\"IsSuccess\":true", File.ReadAllLines(_Site.SitePath(Port, string.Format("Log/配料远程调用/{0:yyyyMMdd}.txt", DateTime.Now))).Last(line => line.Contains("\"ActionName\":\"DeleteParts\"") && line.Contains(_Code)));
        }

        [Fact]
        public void MaterialBarcodes_AreFiledUnderTheLineInventory()
        {
            Assert.Equal(1, (int)Write(new { option = "addmaterialbarcode", barcode = _Code, materialNo = "P1", unitBarcodeWeight = 25, expirationDate = "2027-01-01", lotNo = "L1" })["success"]);
            Assert.Equal(1, (int)Write(new { option = "updatematerialbarcode", barcode = _Code, materialNo = "P2", unitBarcodeWeight = 10, expirationDate = "2027-02-01", lotNo = "L2" })["success"]);
            Assert.Equal("P2|2027-02-01|L2", _Site.Sql(Port, "SELECT MaterialNo || '|' || ExpDate || '|' || LotNo FROM MaterialBarcode WHERE " + LineInventory + " AND Barcode = @p0", _Code));
            Assert.Equal(1, (int)Write(new { option = "deletematerialbarcode", barcode = _Code })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM MaterialBarcode WHERE Barcode = @p0", _Code));
        }

        [Fact]
        public void Formulas_AreAddedUpdatedAndDeleted()
        {
            int m = _Site.MachineId;
            Assert.Equal(1, (int)Write(new { option = "addformula", machineId = m, formulaCode = "F1", formulaName = "Cake", FormulaEntryList = new[] { new { materialNo = "P1" } } })["success"]);
            Assert.Equal(1, (int)Write(new { option = "updateformula", machineId = m, formulaCode = "F1", formulaName = "Bread", FormulaEntryList = new[] { new { materialNo = "P2" } } })["success"]);
            // FormulaEntryList is stored whole as JSON text in FormulaEntrys, so the update has to
            // replace P1 with P2 rather than add to it.
            Assert.Equal("Bread|[{\"materialNo\":\"P2\"}]", _Site.Sql(Port, "SELECT FormulaName || '|' || FormulaEntrys FROM Formula WHERE MachineID = @p0 AND FormulaCode = 'F1'", m));
            Assert.Equal(1, (int)Write(new { option = "deleteformula", machineId = m, formulaCode = "F1" })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM Formula WHERE MachineID = @p0 AND FormulaCode = 'F1'", m));
        }

        [Fact]
        public void WorkOrders_KeepTheirLine_AndAreQueriedWithIt()
        {
            int m = _Site.MachineId;
            Assert.Equal(1, (int)Write(new { option = "addworkorder", machineId = m, workOrderNo = "W1", formulaCode = "F1", workOrderDate = "2026-12-14", batch = 3, lineNo = "B" })["success"]);
            JObject row = (JObject)Assert.Single(Query("getworkorder", "workOrderNo=W1"));
            // A new order comes back with orderState 0, and its lineNo is kept as sent.
            Assert.Equal("B|F1|3|0", string.Join("|", row["lineNo"], row["formulaCode"], row["batch"], row["orderState"]));
            Assert.Equal(1, (int)Write(new { option = "updateworkorder", machineId = m, workOrderNo = "W1", formulaCode = "F2", workOrderDate = "2026-12-15", batch = 4, lineNo = "A" })["success"]);
            // The date filter 20261215 to 20261215 matches only the updated workOrderDate. A
            // single hit therefore shows that the update moved the order's date and didn't add a
            // second order.
            row = (JObject)Assert.Single(Query("getworkorder", "orderDateFrom=20261215&orderDateTo=20261215"));
            Assert.Equal("A|F2|4", string.Join("|", row["lineNo"], row["formulaCode"], row["batch"]));
            Assert.Equal(1, (int)Write(new { option = "deleteworkorder", machineId = m, workOrderNo = "W1" })["success"]);
            Assert.Empty(Query("getworkorder", "workOrderNo=W1"));
        }

        [Fact]
        public void GetWeighingRecord_FiltersByTime()
        {
            _Site.AddWeighingRecord(Port, "Q1", "P1", "B1", 1, 2.0, "2026-08-01 08:00:00");
            _Site.AddWeighingRecord(Port, "Q1", "P1", "B1", 2, 3.0, "2026-08-02 08:00:00");
            // weighTimeTo=20260801235959 takes in the 08:00 record of the first of August and
            // leaves out the one from the next day. That leaves one record, with actualWeight 2.0.
            JObject record = (JObject)Assert.Single(Query("getweighingrecord", "workOrderNo=Q1&weighTimeTo=20260801235959"));
            Assert.Equal(2.0m, (decimal)record["actualWeight"]);
            // Queries are logged to ReadMeLog, while the delete in the parts test is logged under
            // a separate folder.
            Assert.Contains("\"ActionName\":\"GetWeighingRecord\"", File.ReadAllText(_Site.SitePath(Port, string.Format("Log/ReadMeLog/{0:yyyyMMdd}.txt", DateTime.Now))));
        }

        [Fact]
        public void GetAlarmLog_FiltersByGroup()
        {
            // The positional VALUES list depends on the table's column order. 'A1' matches the
            // site's plant, and only the group differs between the two alarms.
            _Site.Sql(Port, "INSERT INTO AlarmLog VALUES ('A1', @p0, 'G1', 'E1', 'Door open', '2026-08-01 09:00:00')", _Site.MachineId);
            _Site.Sql(Port, "INSERT INTO AlarmLog VALUES ('A1', @p0, 'G2', 'E2', 'Overweight', '2026-08-01 09:00:00')", _Site.MachineId);
            Assert.Equal("Door open", (string)Assert.Single(Query("getalarmlog", "alarmGroup=G1"))["alarmText"]);
        }

        [Fact]
        public void GetMaterialConsumption_SumsPerWorkOrderAndMaterial()
        {
            _Site.AddWeighingRecord(Port, "Q4", "P1", "B1", 1, 2.0, "2026-08-01 08:00:00");
            _Site.AddWeighingRecord(Port, "Q4", "P1", "B1", 2, 3.0, "2026-08-02 08:00:00");
            // The work order Q4 keeps the Q1 records of the weighing test out of this sum.
            // consTimeFrom=20260801 takes in both records, so the result is 2.0 + 3.0 = 5.0.
            Assert.Equal(5.0m, (decimal)Assert.Single(Query("getmaterialconsumption", "workOrderNo=Q4&consTimeFrom=20260801"))["consumption"]);
        }

        [Fact]
        public void GetProcessData_ReturnsTheRowsOfOneBatch_AsJsonp()
        {
            // Of the three rows, only ("Q2", 1) matches both filters. The other Q2 row differs in
            // batch, and the Q3 row differs in work order.
            foreach (object[] row in new[] { new object[] { "Q2", 1, "81.5" }, new object[] { "Q2", 2, "82" }, new object[] { "Q3", 1, "79" } })
            {
                _Site.Sql(Port, "INSERT INTO ProcessData VALUES ('A1', @p0, @p1, @p2, 'Temp', @p3, '2026-08-01 08:00:00')", _Site.MachineId, row[0], row[1], row[2]);
            }
            string text = _Site.GetText(Port, "GetData.ashx", string.Format("option=getprocessdata&machineId={0}&batch=1&workOrderNo=Q2&callback=cb", _Site.MachineId));
            Assert.StartsWith("cb(", text);
            // For a reply such as cb({...}), Substring(3, Length - 4) skips the three characters
            // "cb(" and drops the closing ")". Any trailing text after it would break the parse.
            JObject row0 = (JObject)Assert.Single(JObject.Parse(text.Substring(3, text.Length - 4))["rtndata"]);
            Assert.Equal("Q2|1|Temp|81.5", string.Join("|", row0["workOrderNo"], row0["batch"], row0["paramName"], row0["paramValue"]));
        }

        [Fact]
        public void Handlers_RejectAnInvalidLineAndAMissingOrInvalidBatch()
        {
            // Lines "A" and "B" are accepted in the work order test, so only "C" is used here.
            Assert.Equal("Invalid parameter: lineNo", (string)Write(new { option = "addworkorder", machineId = 1, workOrderNo = "W1", lineNo = "C" })["rtnmsg"]);
            // Both replies carry only rtnmsg, so the raw Get is used instead of Query, which would
            // fail on its "ok" check.
            Assert.Equal("Missing parameter: batch", (string)_Site.Get(Port, "GetData.ashx", "option=getprocessdata&machineId=1")["rtnmsg"]);
            Assert.Equal("Invalid parameter: batch", (string)_Site.Get(Port, "GetData.ashx", "option=getprocessdata&machineId=1&batch=x")["rtnmsg"]);
        }
    }
}
