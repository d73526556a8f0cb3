/*
 * End-to-end tests against a running AWS site. Writes are posted as JSON to ApiWr_AWS.ashx and
 * queries go to Handler1.ashx as GET strings. Results are checked through the JSON replies, direct
 * SQL on the site's database and the daily log files. Tests share SiteFixture through the Sites
 * collection, so they run one at a time against the same database and machine id. A write succeeds
 * with success 1 and fails with success 0 and the reason in rtnmsg; query rows come under rtndata.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebAPI.Tests
{
    /// <summary>
    /// The AWS site: ApiTest, NorsanoIcApiTest, ApiWr_AWS (writes) and Handler1 (queries).
    /// </summary>
    [Collection("Sites")]
    public class AwsTests
    {
        /// <summary>
        /// Selects the AWS site on every helper call.
        /// </summary>
        private const int Port = SiteFixture.AwsPort;
        private readonly SiteFixture _Site;

        public AwsTests(SiteFixture site)
        {
            _Site = site;
        }

        /// <summary>
        /// Posts the anonymous object as the JSON body; its option field picks the action.
        /// </summary>
        private JObject Write(object body)
        {
            return _Site.Post(Port, "ApiWr_AWS.ashx", body);
        }

        private JObject Query(string option, string filters)
        {
            // Every query names the option and the fixture's machine id, and appends the filters
            // as raw query text.
            return _Site.Get(Port, "Handler1.ashx", string.Format("option={0}&machineId={1}&{2}", option, _Site.MachineId, filters));
        }

        private string Log(string type)
        {
            // Reads today's file for the type, following Log's Log/<type>/<yyyyMMdd>.txt layout.
            return File.ReadAllText(_Site.SitePath(Port, string.Format("Log/{0}/{1:yyyyMMdd}.txt", type, DateTime.Now)));
        }

        [Fact]
        public void ApiTest_LogsTheDecodedBodyAndAnswersOk()
        {
            // A fresh marker makes the check match only this run's line, since the daily log keeps
            // earlier entries.
            string marker = Guid.NewGuid().ToString("N");
            // The body is URL-encoded, and the log must hold it decoded, with %3D as = and %20 as
            // a space.
            Assert.Equal("ok", _Site.PostText(Port, "ApiTest.ashx", "note%3D" + marker + "%20done"));
            Assert.Contains("note=" + marker + " done", Log("LogDefault"));
        }

        [Fact]
        public void NorsanoIcApiTest_ReturnsTheJsonFile()
        {
            // The reply text must equal the site's norsano.json.
            Assert.Equal(File.ReadAllText(_Site.SitePath(Port, "norsano.json")), _Site.GetText(Port, "NorsanoIcApiTest.ashx", ""));
        }

        [Fact]
        public void Parts_AreAddedUpdatedAndDeleted()
        {
            int m = _Site.MachineId;
            // No partClass or units are sent, so the next check shows the values the add path
            // fills in: class 5 and unit kg.
            Assert.Equal(1, (int)Write(new { option = "addParts", machineId = m, partNo = "P1", partName = "Sugar", unitBarcodeWeight = 25.5 })["success"]);
            Assert.Equal("Sugar|5|25.5|kg", _Site.Sql(Port, "SELECT PartName || '|' || PartClass || '|' || UnitBarcodeWeight || '|' || Units FROM Parts WHERE MachineID = @p0 AND PartNo = 'P1'", m));
            // Both the mixed-case addParts and the lower-case updateparts are accepted.
            Assert.Equal(1, (int)Write(new { option = "updateparts", machineId = m, partNo = "P1", partName = "Salt", partClass = "3", unitBarcodeWeight = 20 })["success"]);
            // 20 reads back as 20.0, and Units stays kg because the update leaves it alone.
            Assert.Equal("Salt|3|20.0|kg", _Site.Sql(Port, "SELECT PartName || '|' || PartClass || '|' || UnitBarcodeWeight || '|' || Units FROM Parts WHERE MachineID = @p0 AND PartNo = 'P1'", m));
            Assert.Equal(1, (int)Write(new { option = "deleteparts", machineId = m, partNo = "P1" })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM Parts WHERE MachineID = @p0 AND PartNo = 'P1'", m));
            // The WRITER log must hold a successful DeleteParts entry for this machine. Last picks
            // the newest matching line of the day.
            Assert.Contains("\"IsSuccess\":true", Log("WRITER").Split('\n').Last(line => line.Contains("\"ActionName\":\"DeleteParts\"") && line.Contains(m.ToString())));
        }

        [Fact]
        public void MaterialBarcodes_AreAddedUpdatedAndDeleted()
        {
            int m = _Site.MachineId;
            Assert.Equal(1, (int)Write(new { option = "addmaterialbarcode", machineId = m, barcode = "B7", materialNo = "P1", unitBarcodeWeight = 25, expirationDate = "2027-01-01", lotNo = "L1" })["success"]);
            // The update replaces every non-key field; 10 reads back as 10.0.
            Assert.Equal(1, (int)Write(new { option = "updatematerialbarcode", machineId = m, barcode = "B7", materialNo = "P2", unitBarcodeWeight = 10, expirationDate = "2027-02-01", lotNo = "L2" })["success"]);
            Assert.Equal("P2|10.0|2027-02-01|L2", _Site.Sql(Port, "SELECT MaterialNo || '|' || UnitBarcodeWeight || '|' || ExpDate || '|' || LotNo FROM MaterialBarcode WHERE MachineID = @p0 AND Barcode = 'B7'", m));
            Assert.Equal(1, (int)Write(new { option = "deletematerialbarcode", machineId = m, barcode = "B7" })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM MaterialBarcode WHERE MachineID = @p0 AND Barcode = 'B7'", m));
        }

        [Fact]
        public void Formulas_AreAddedUpdatedAndDeleted_WithEveryFieldOfTheirEntries()
        {
            int m = _Site.MachineId;
            // FormulaEntryList is sent as a JSON array and ends up as text in FormulaEntrys.
            Assert.Equal(1, (int)Write(new { option = "addformula", machineId = m, formulaCode = "F1", formulaName = "Cake", FormulaEntryList = new[] { new { materialNo = "P1", weight = 2.5 } } })["success"]);
            Assert.Equal(1, (int)Write(new { option = "updateformula", machineId = m, formulaCode = "F1", formulaName = "Bread", FormulaEntryList = new[] { new { materialNo = "P2", weight = 1.5, seq = 1 } } })["success"]);
            Assert.Equal("Bread", _Site.Sql(Port, "SELECT FormulaName FROM Formula WHERE MachineID = @p0 AND FormulaCode = 'F1'", m));
            JArray entries = JArray.Parse((string)_Site.Sql(Port, "SELECT FormulaEntrys FROM Formula WHERE MachineID = @p0 AND FormulaCode = 'F1'", m));
            // DeepEquals checks that the stored entries equal the update's list field for field,
            // including seq, which the add did not have.
            Assert.True(JToken.DeepEquals(JArray.FromObject(new[] { new { materialNo = "P2", weight = 1.5, seq = 1 } }), entries));
            Assert.Equal(1, (int)Write(new { option = "deleteformula", machineId = m, formulaCode = "F1" })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM Formula WHERE MachineID = @p0 AND FormulaCode = 'F1'", m));
        }

        [Fact]
        public void WorkOrders_AreAddedWaitingUpdatedAndDeleted()
        {
            int m = _Site.MachineId;
            // OrderState reads 0 after the add though none is sent. The update then changes
            // formula, date and batch but leaves the state at 0.
            Assert.Equal(1, (int)Write(new { option = "addworkorder", machineId = m, workOrderNo = "W9", formulaCode = "F1", workOrderDate = "2026-12-14", batch = 3 })["success"]);
            Assert.Equal("F1|2026-12-14|3|0", _Site.Sql(Port, "SELECT ProductNo || '|' || FormDate || '|' || OrderBatchNum || '|' || OrderState FROM WorkOrder WHERE MachineID = @p0 AND WorkOrderNo = 'W9'", m));
            Assert.Equal(1, (int)Write(new { option = "updateworkorder", machineId = m, workOrderNo = "W9", formulaCode = "F2", workOrderDate = "2026-12-15", batch = 4 })["success"]);
            Assert.Equal("F2|2026-12-15|4|0", _Site.Sql(Port, "SELECT ProductNo || '|' || FormDate || '|' || OrderBatchNum || '|' || OrderState FROM WorkOrder WHERE MachineID = @p0 AND WorkOrderNo = 'W9'", m));
            Assert.Equal(1, (int)Write(new { option = "deleteworkorder", machineId = m, workOrderNo = "W9" })["success"]);
            Assert.Equal(0L, _Site.Sql(Port, "SELECT COUNT(*) FROM WorkOrder WHERE MachineID = @p0 AND WorkOrderNo = 'W9'", m));
        }

        [Fact]
        public void Writes_FailOnAKeyThatExistsForAddOrIsMissingForUpdateAndDelete()
        {
            int m = _Site.MachineId;
            // Its result is not checked; only the second add, on a key that now exists, is
            // asserted.
            Write(new { option = "addparts", machineId = m, partNo = "P5" });
            JObject again = Write(new { option = "addparts", machineId = m, partNo = "P5" });
            Assert.Equal(0, (int)again["success"]);
            Assert.Contains("already exists", (string)again["rtnmsg"]);
            // The key none is expected to be missing, so update and delete both report 'does not
            // exist'.
            Assert.Contains("does not exist", (string)Write(new { option = "updateformula", machineId = m, formulaCode = "none" })["rtnmsg"]);
            Assert.Contains("does not exist", (string)Write(new { option = "deleteworkorder", machineId = m, workOrderNo = "none" })["rtnmsg"]);
        }

        [Fact]
        public void GetWorkOrder_FiltersByNumberFormulaWholeDaysAndState()
        {
            int m = _Site.MachineId;
            Write(new { option = "addworkorder", machineId = m, workOrderNo = "W1", formulaCode = "F1", workOrderDate = "2026-12-01", batch = 1 });
            // W2 carries a time of day, to show the whole-day filter still matches it.
            Write(new { option = "addworkorder", machineId = m, workOrderNo = "W2", formulaCode = "F1", workOrderDate = "2026-12-02 18:30:00", batch = 2 });
            Write(new { option = "addworkorder", machineId = m, workOrderNo = "W3", formulaCode = "F2", workOrderDate = "2026-12-02", batch = 3 });
            // Dates are sent as yyyyMMdd. W1 falls outside the date and W3 has formula F2, so only
            // W2 remains.
            JArray rows = (JArray)Query("getworkorder", "formulaCode=F1&orderDateFrom=20261202&orderDateTo=20261202&orderState=0")["rtndata"];
            Assert.Equal("W2", (string)Assert.Single(rows)["workOrderNo"]);
            Assert.Equal(2, (int)rows[0]["batch"]);
            // New orders are in state 0, so filtering W1 by state 1 returns an empty array.
            Assert.Empty(Query("getworkorder", "workOrderNo=W1&orderState=1")["rtndata"]);
        }

        [Fact]
        public void GetWeighingRecord_FiltersByInclusiveTimes()
        {
            // Three records at 08:00:00, 09:00:00 and 09:00:01 test both time bounds.
            _Site.AddWeighingRecord(Port, "R1", "P1", "B1", 1, 2.49, "2026-11-01 08:00:00");
            _Site.AddWeighingRecord(Port, "R1", "P1", "B1", 2, 2.51, "2026-11-01 09:00:00");
            _Site.AddWeighingRecord(Port, "R1", "P1", "B1", 3, 2.50, "2026-11-01 09:00:01");
            // Times are sent as yyyyMMddHHmmss. Both bounds are inclusive: 08:00:00 and 09:00:00
            // return in time order, and 09:00:01 does not.
            JArray rows = (JArray)Query("getweighingrecord", "workOrderNo=R1&formulaCode=F1&weighTimeFrom=20261101080000&weighTimeTo=20261101090000")["rtndata"];
            Assert.Equal(new[] { 2.49m, 2.51m }, rows.Select(r => (decimal)r["actualWeight"]));
            // A directly inserted record with no set weight or batch checks that NULL columns come
            // back as JSON null in both queries.
            _Site.Sql(Port, "INSERT INTO WeighingRecord (Corp, MachineID, WorkOrderNo, Barcode, WeighTime) VALUES ('A1', @p0, 'R2', 'N1', '2026-11-01 10:00:00')", _Site.MachineId);
            Assert.Equal(JValue.CreateNull(), Assert.Single(Query("getweighingrecord", "workOrderNo=R2")["rtndata"])["setWeight"]);
            Assert.Equal(JValue.CreateNull(), Assert.Single(Query("gettracebackdata", "barcode=N1")["rtndata"])["batch"]);
        }

        [Fact]
        public void GetAlarmLog_FiltersByGroupAndTime()
        {
            foreach (string[] alarm in new[] { new[] { "G1", "E1", "2026-11-02 08:00:00" }, new[] { "G2", "E2", "2026-11-02 08:00:00" }, new[] { "G1", "E3", "2026-11-03 08:00:00" } })
            {
                // The values run company, machine, group, code, text and time, relying on the
                // table's column order.
                _Site.Sql(Port, "INSERT INTO AlarmLog VALUES ('A1', @p0, @p1, @p2, 'Overweight', @p3)", _Site.MachineId, alarm[0], alarm[1], alarm[2]);
            }
            // Group G1 on 2 November from 00:00:00 to 23:59:59 leaves only E1: E2 is group G2 and
            // E3 is on 3 November.
            JArray rows = (JArray)Query("getalarmlog", "alarmGroup=G1&alarmTimeFrom=20261102000000&alarmTimeTo=20261102235959")["rtndata"];
            Assert.Equal("E1", (string)Assert.Single(rows)["alarmCode"]);
            Assert.Equal("Overweight", (string)rows[0]["alarmText"]);
        }

        [Fact]
        public void GetTraceBackData_JoinsTheBarcodesMaterialLotAndExpiry()
        {
            int m = _Site.MachineId;
            // No unitBarcodeWeight is sent, so the barcode is stored with a NULL weight.
            Write(new { option = "addmaterialbarcode", machineId = m, barcode = "T1", materialNo = "P3", expirationDate = "2027-03-01", lotNo = "L3" });
            _Site.AddWeighingRecord(Port, "T", "P3", "T1", 1, 1.25, "2026-10-01 08:00:00");
            // T2 has no MaterialBarcode row but still counts when no barcode filter is given.
            _Site.AddWeighingRecord(Port, "T", "P4", "T2", 1, 1.5, "2026-10-01 08:00:00");
            JObject row = (JObject)Assert.Single(Query("gettracebackdata", "barcode=T1")["rtndata"]);
            // Lot and expiry come from the barcode row, while work order and weight come from the
            // weighing record.
            Assert.Equal("P3|L3|2027-03-01|T|1.25", string.Join("|", row["materialNo"], row["lotNo"], row["expirationDate"], row["workOrderNo"], row["actualWeight"]));
            Assert.True(Query("gettracebackdata", "")["rtndata"].Count() >= 2);
        }

        [Fact]
        public void GetMaterialConsumption_SumsPerWorkOrderAndMaterialOverWholeDays_AsJsonp()
        {
            // Only the first two records are P1 within 1 to 2 September, so 2.0 + 3.0 gives 5.0.
            // The 3 September record and the P2 record are left out.
            _Site.AddWeighingRecord(Port, "C1", "P1", "B1", 1, 2.0, "2026-09-01 00:00:00");
            _Site.AddWeighingRecord(Port, "C1", "P1", "B1", 2, 3.0, "2026-09-02 23:59:59");
            _Site.AddWeighingRecord(Port, "C1", "P1", "B1", 3, 4.0, "2026-09-03 00:00:00");
            _Site.AddWeighingRecord(Port, "C1", "P2", "B2", 1, 5.0, "2026-09-01 12:00:00");
            // A callback parameter wraps the JSON reply as app.cb(...).
            string text = _Site.GetText(Port, "Handler1.ashx", string.Format("option=getmaterialconsumption&machineId={0}&workOrderNo=C1&materialNo=P1&consTimeFrom=20260901&consTimeTo=20260902&callback=app.cb", _Site.MachineId));
            Assert.StartsWith("app.cb(", text);
            // Substring drops the 7-character app.cb( prefix and the closing parenthesis.
            JObject row = (JObject)Assert.Single(JObject.Parse(text.Substring(7, text.Length - 8))["rtndata"]);
            Assert.Equal(5.0m, (decimal)row["consumption"]);
        }

        [Fact]
        public void Handlers_RejectBadRequests()
        {
            // The query handler checks for a missing option, an unknown option, a missing
            // machineId and a non-numeric machineId. It also rejects a 7-digit date and a callback
            // such as alert(1).
            Assert.Equal("Missing parameter:option", (string)_Site.Get(Port, "Handler1.ashx", "machineId=1")["rtnmsg"]);
            Assert.Equal("Invalid parameter:option", (string)_Site.Get(Port, "Handler1.ashx", "option=nothing")["rtnmsg"]);
            Assert.Equal("Missing parameter:machineId", (string)_Site.Get(Port, "Handler1.ashx", "option=getalarmlog")["rtnmsg"]);
            Assert.Equal("Invalid parameter:machineId", (string)_Site.Get(Port, "Handler1.ashx", "option=getalarmlog&machineId=x")["rtnmsg"]);
            // This message has a space after the colon, unlike the others.
            Assert.Equal("Invalid parameter: orderDateFrom", (string)Query("getworkorder", "orderDateFrom=2026120")["rtnmsg"]);
            Assert.Equal("Invalid parameter:callback", (string)_Site.Get(Port, "Handler1.ashx", "option=getalarmlog&machineId=1&callback=alert(1)")["rtnmsg"]);
            // The write handler applies the same option and machineId checks and also rejects
            // machineId 0.
            Assert.Equal("Missing parameter:option", (string)Write(new { machineId = 1 })["rtnmsg"]);
            Assert.Equal("Invalid parameter:option", (string)Write(new { option = "nothing" })["rtnmsg"]);
            Assert.Equal("Missing parameter:machineId", (string)Write(new { option = "addparts", partNo = "P1" })["rtnmsg"]);
            Assert.Equal("Invalid parameter:machineId", (string)Write(new { option = "addparts", machineId = 0, partNo = "P1" })["rtnmsg"]);
            // An empty body fails before any option is read.
            Assert.Equal("Parameter is empty string or null", (string)JObject.Parse(_Site.PostText(Port, "ApiWr_AWS.ashx", ""))["rtnmsg"]);
        }
    }
}
