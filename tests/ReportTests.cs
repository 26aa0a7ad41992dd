/*
 * Exercises the report model against a fresh database per test. Reports are created, filled with
 * works and reopened in a second model, which shows that property changes and list edits reach the
 * database without a save call. Further tests cover copying from a reference report, ordering, the
 * rest item, indentation-based children, links to earlier works of the same name, deletion, and
 * totals, where stored hours come back divided by 100 (300 gives 3).
 */
using System.Linq;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using NippoDataLib.SQLite.Queries;
using Xunit;

namespace NippoDataLib.Tests
{
    public class ReportTests
    {
        [Fact]
        public void ReportIsCreatedEditedAndOpenedByIdOrDate()
        {
            var db = new TestDB();
            var model = db.Get<NippoDataModel>();
            // There is no reference report, so the report starts empty. Header is expected as an
            // empty string, not null.
            model.Create(TestDB.Day1, null, "Nippo");
            var id = model.NippoData.ID;
            Assert.Equal("", model.NippoData.Header);
            model.NippoData.ToAddr = "boss@example.com";
            model.WorkData.Add(new DBWorkView() { NippoID = id, GyomuName = "Design", OutputFlag = 1 });
            // This is changed after the Add, yet the report reopens with 300, so edits to an item
            // already in WorkData are stored too.
            model.WorkData[0].TimeBase = 300;

            var opened = new NippoDataModel() { DBConnector = db.Connector };
            opened.Open(id);
            Assert.Equal("boss@example.com", opened.NippoData.ToAddr);
            Assert.Equal(300, opened.WorkData.Single().TimeBase);
            // Open also takes a date and finds the same report by its day.
            opened.Open(TestDB.Day1);
            Assert.Equal(id, opened.NippoData.ID);
            opened.Open(TestDB.Day2);
            // A day without a report clears both the report and its works instead of keeping the
            // previous ones.
            Assert.Null(opened.NippoData);
            Assert.Null(opened.WorkData);
        }

        [Fact]
        public void ReportFromReferenceCopiesAndLinksItsWorks()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1, "Design", 300, "Meeting", 100);
            first.NippoData.ToAddr = "boss@example.com";

            var next = db.Get<NippoDataModel>();
            // Making the Day2 report from the first one copies its address and work names, links
            // each new work to the work it came from, and resets hours to 0.
            next.Create(TestDB.Day2, first.NippoData.ID, "Nippo");

            Assert.Equal(TestDB.Day2.Ticks, next.NippoData.NippoDate);
            Assert.Equal("boss@example.com", next.NippoData.ToAddr);
            Assert.Equal(new[] { "Design", "Meeting" }, next.WorkData.Select(work => work.GyomuName));
            Assert.Equal(first.WorkData.Select(work => (long?)work.ID), next.WorkData.Select(work => work.WorkLink));
            Assert.All(next.WorkData, work => Assert.Equal(0, work.TimeBase));
            // The copied works are stored rows, not only items in the list.
            Assert.Equal(2, new WorkDataQuery(db.Connector).LoadWorkDataFromNippoId(next.NippoData.ID).Count);
        }

        [Fact]
        public void WorkOrderIsKeptThroughAddRemoveAndMoves()
        {
            var db = new TestDB();
            var model = db.NewReport(TestDB.Day1, "A", 0, "B", 0, "C", 0);
            // Trace: A,B,C; moving C up gives A,C,B; moving A down gives C,A,B; moving the first
            // item up and the last item down change nothing; removing A gives C,B; adding D gives
            // C,B,D.
            model.MoveItemUp(model.WorkData[2]);
            model.MoveItemDown(model.WorkData[0]);
            model.MoveItemUp(model.WorkData[0]);
            model.MoveItemDown(model.WorkData[2]);
            model.WorkData.Remove(model.WorkData[1]);
            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = "D" });

            Assert.Equal(new[] { "C", "B", "D" }, model.WorkData.Select(work => work.GyomuName));
            var stored = new WorkDataQuery(db.Connector).LoadWorkViewFromNippoId(model.NippoData.ID);
            Assert.Equal(new[] { "C", "B", "D" }, stored.Select(work => work.GyomuName));
            // The report overview is expected as the work names, in stored order, joined by ", ".
            Assert.Equal("C, B, D", new NippoDataQuery(db.Connector).LoadNippoTimeData(model.NippoData.ID).Overview);
        }

        [Fact]
        public void RestItemIsAddedFoundAndRemoved()
        {
            var db = new TestDB();
            var model = db.NewReport(TestDB.Day1, "Design", 300);
            // The rest item is appended after Design and is then the instance that RestData
            // returns.
            model.AddRestItem(new DBWorkView() { NippoID = model.NippoData.ID, IsRestItem = 1 });
            Assert.Same(model.WorkData[1], model.RestData);

            var opened = new NippoDataModel() { DBConnector = db.Connector };
            opened.Open(model.NippoData.ID);
            Assert.Equal(1, opened.RestData.IsRestItem);
            // Removing it clears RestData and deletes its row, leaving only Design stored.
            opened.RemoveRestData();
            Assert.Null(opened.RestData);
            Assert.Equal("Design", new WorkDataQuery(db.Connector).LoadWorkViewFromNippoId(model.NippoData.ID).Single().GyomuName);
        }

        [Fact]
        public void ChildrenAreTheDeeperItemsThatFollow()
        {
            var db = new TestDB();
            var model = db.NewReport(TestDB.Day1, "A", 0, "A1", 0, "A11", 0, "A2", 0, "B", 0, "B1", 0);
            // The children of an item are the items after it with a deeper indent, up to the next
            // item at its own indent or less. A takes A1, A11 and A2 and stops at B. A11 is
            // followed by A2 at a shallower indent, so it has no children. B takes B1 through to
            // the end.
            int[] indents = { 0, 1, 2, 1, 0, 1 };
            for (int i = 0; i < indents.Length; i++)
            {
                model.WorkData[i].IndentCount = indents[i];
            }
            Assert.Equal(new[] { "A1", "A11", "A2" }, model.GetChildWorks(model.WorkData[0]).Select(work => work.GyomuName));
            Assert.Empty(model.GetChildWorks(model.WorkData[2]));
            Assert.Equal(new[] { "B1" }, model.GetChildWorks(model.WorkData[4]).Select(work => work.GyomuName));
        }

        [Fact]
        public void WorkLinksToTheLastEarlierWorkOfTheSameName()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1, "Design", 300);
            var second = db.NewReport(TestDB.Day2, "Design", 100, "Other", 100);
            // The report is reopened so its works carry the IDs stored for them.
            second.Open(second.NippoData.ID);

            // Design on Day2 has no set link, and the expected result is the Design work of the
            // Day1 report. Other has no earlier work of the same name, so the result is null.
            Assert.Equal(first.WorkData[0].ID, second.GetWorkLinkID(second.WorkData[0]));
            Assert.Null(second.GetWorkLinkID(second.WorkData[1]));
            // A link set on the work itself is expected to take precedence over the name lookup.
            second.WorkData[1].WorkLink = first.WorkData[0].ID;
            Assert.Equal(first.WorkData[0].ID, second.GetWorkLinkID(second.WorkData[1]));
        }

        [Fact]
        public void DeletedReportTakesItsWorksAndRelinksLaterOnes()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1, "Design", 300);
            var second = db.Get<NippoDataModel>();
            second.Create(TestDB.Day2, first.NippoData.ID, "Nippo");
            var third = new NippoDataModel() { DBConnector = db.Connector };
            // This builds a chain: the third report's work links to the second's, which links to
            // the first's.
            third.Create(TestDB.Day3, second.NippoData.ID, "Nippo");
            var secondId = second.NippoData.ID;
            // These are kept before the delete, which clears the model.
            var secondWorkId = second.WorkData[0].ID;

            second.DeleteNippoData();

            Assert.Null(second.NippoData);
            var reports = new NippoDataQuery(db.Connector);
            Assert.False(reports.ExistNippoData(secondId));
            var works = new WorkDataQuery(db.Connector);
            Assert.Empty(works.LoadWorkDataFromNippoId(secondId));
            // With the middle report gone, the third report's work is expected to link to the
            // first report's work, taking over the deleted link.
            Assert.Equal(first.WorkData[0].ID, works.LoadWorkDataFromWorkId(third.WorkData[0].ID).WorkLink);

            // A work that is gone already is deleted as nothing.
            works.DeleteWorkData(secondWorkId);
            Assert.Equal(first.WorkData[0].ID, works.LoadWorkDataFromWorkId(third.WorkData[0].ID).WorkLink);
        }

        [Fact]
        public void TotalsCountOutputWorksAndOvertimeOrHolidayWork()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1, "Design", 300, "Hidden", 200);
            first.WorkData[0].TimeOver = 150;
            first.WorkData[1].TimeOver = 100;
            first.WorkData[1].OutputFlag = 0;
            // Only output works count: Design's 300 gives 3 and Hidden's 200 is left out. Overtime
            // works the same way, giving 150 as 1.5 and leaving out Hidden's 100.
            Assert.Equal(3m, first.GetTotalNormalTime());
            Assert.Equal(1.5m, first.GetTotalOverTime());

            var holiday = db.NewReport(TestDB.Day2, "Release", 400);
            holiday.NippoData.HolidayFlag = 1;
            holiday.WorkData[0].TimeOver = 50;
            db.NewReport(TestDB.Day3, "Design", 800).WorkData[0].TimeOver = 200;

            var works = new WorkDataQuery(db.Connector);
            // The expected 1.5 holds only Day1's 150. Day2 is a holiday, and Day3's 200 is not in
            // the sum for this range.
            Assert.Equal(1.5m, works.GetTotalOvertime(TestDB.Day1, TestDB.Day3));
            // The holiday total takes both base and over hours of Day2: 400 + 50 gives 4.5.
            Assert.Equal(4.5m, works.GetTotalHoliday(TestDB.Day1, TestDB.Day3));
            // A range holding only a working day gives zero.
            Assert.Equal(0m, works.GetTotalHoliday(TestDB.Day3, TestDB.Day3));
        }
    }
}
