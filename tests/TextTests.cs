/*
 * Renders a report through NippoFormatter with the template shipped beside the test assembly, then
 * checks the checker model's messages. Works carry hours as hundredths, so 150 shows as 1.50H, and
 * a work without OutputFlag is left out of the text and the totals.
 */
using System.IO;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using NippoDataLib.SQLite.Queries;
using Xunit;

namespace NippoDataLib.Tests
{
    public class TextTests
    {
        private static readonly string TemplatePath = Path.Combine(TestDB.Folder, "Templates", "NippoTemplate.cshtml");

        [Fact]
        public void ShippedTemplateRendersTheReport()
        {
            var db = new TestDB();
            var model = db.Get<NippoDataModel>();
            model.Create(TestDB.Day1, null, "Nippo");
            model.NippoData.Header = "Dear all,";
            model.NippoData.NextSchedule = "Testing";
            model.NippoData.Signature = "-- user";
            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "設計", GyomuDetail = "画面\nAPI", OutputFlag = 1, TimeBase = 150, TimeOver = 50 });
            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "Review", IndentCount = 1, OutputFlag = 1, TimeBase = 75 });
            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "Hidden", TimeBase = 100 });

            var text = db.Get<NippoFormatter>().GetText(TemplatePath);

            Assert.StartsWith("Dear all,\n2024/04/01 ", text);
            // Names are padded to a width of 40, counted the way GetSjisCount counts. "・設計" counts
            // 6 and takes 34 spaces; the indented "  ・Review" counts 10 and takes 30. Detail lines
            // follow, each indented by four spaces.
            Assert.Contains("\n・設計" + new string(' ', 34) + "1.50H (0.50H)\n    画面\n    API\n", text);
            Assert.Contains("\n  ・Review" + new string(' ', 30) + "0.75H (0.00H)\n", text);
            // The total 2.25H is 150 + 75 with Hidden's 100 left out, and the over hours total
            // 0.50H.
            Assert.Contains("2.25H (0.50H)", text);
            Assert.Contains("\nTesting\n", text);
            Assert.Contains("-- user", text);
            Assert.DoesNotContain("Hidden", text);
        }

        [Fact]
        public void WorkAddedAfterFormattingIsStoredOnce()
        {
            var db = new TestDB();
            var model = db.Get<NippoDataModel>();
            model.Create(TestDB.Day1, null, "Nippo");
            // Formatting once before the Add must not cause the new work to be written twice.
            db.Get<NippoFormatter>().GetText(TemplatePath);

            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "Design" });
            Assert.Single(new WorkDataQuery(db.Connector).LoadWorkDataFromNippoId(model.NippoData.ID));
        }

        [Fact]
        public void CheckerWantsAnAddressAndHoursOnOutputWorks()
        {
            var db = new TestDB();
            // The nameless second work is made a rest item below and is not reported. Idle is an
            // output work with 0 hours, so it is reported.
            var model = db.NewReport(TestDB.Day1, "Design", 300, "", 0, "Idle", 0);
            model.WorkData[1].IsRestItem = 1;
            // Private has no OutputFlag and no hours, and it is not reported.
            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "Private" });
            var checker = new NippoCheckerModel() { NippoDataModel = model, IsTimeVisible = true };

            Assert.False(checker.Check());
            // Messages come one per line, the address message first, each ending in a newline.
            Assert.Equal("[宛先] 宛先が入力されていません。\n[Idle] 作業時間が入力されていません。\n", checker.GetMessageText());

            model.NippoData.ToAddr = "boss@example.com";
            // With hours hidden, Idle's missing hours are no longer checked, so the report passes
            // once an address is set.
            checker.IsTimeVisible = false;
            Assert.True(checker.Check());
            Assert.Equal("", checker.GetMessageText());
        }
    }
}
