/*
 * xUnit tests of the report models over a TestDB. They cover finding the last earlier report and
 * the day's reports of a type, and the list's month and day modes with hours and overview. They
 * also cover the 75-character cut of the overview, keyword search with either date bound off, memo
 * page numbering per report, and the toolbar's date moves and events. Models come from db.Get,
 * except one NippoDataModel that is built with the connector to add a Weekly report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using NippoDataLib.SQLite.Queries;
using NippoDataLib.SQLite.ViewModels;
using Xunit;

namespace NippoDataLib.Tests
{
    public class ListTests
    {
        [Fact]
        public void LastEarlierReportOfTheTypeAndTheDaysReports()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1, "Design", 300);
            // A Weekly report sits on Day2, between the Nippo reports, so the type filter has to
            // skip it.
            new NippoDataModel() { DBConnector = db.Connector }.Create(TestDB.Day2, null, "Weekly");
            var today = db.NewReport(TestDB.Day3);

            var model = db.Get<NewNippoModel>();
            model.NippoType = "Nippo";
            DBNippoData last = null;
            // The last Nippo report before Day3 is the first one on Day1, because the Weekly
            // report on Day2 is passed over.
            model.FindLastNippoData(TestDB.Day3, data => last = data);
            Assert.Equal(first.NippoData.ID, last.ID);
            // Nothing is returned for Day1 itself, so "earlier" means strictly before the given
            // date.
            model.FindLastNippoData(TestDB.Day1, data => last = data);
            Assert.Null(last);

            List<DBNippoTimeView> found = null;
            model.FindNippoData(TestDB.Day3, list => found = list);
            Assert.Equal(today.NippoData.ID, found.Single().ID);
            model.NippoType = "Weekly";
            // No Weekly report exists on Day3, and the callback gets an empty list rather than
            // null.
            model.FindNippoData(TestDB.Day3, list => found = list);
            Assert.Empty(found);
        }

        [Fact]
        public void ListShowsReportsByMonthOrDayWithHoursAndOverview()
        {
            var db = new TestDB();
            // The base times 300 + 150 give 4.50H, and the 50 of overtime on the second work gives
            // the bracketed 0.50H.
            var first = db.NewReport(TestDB.Day1, "Design", 300, "Meeting", 150);
            first.WorkData[1].TimeOver = 50;
            db.NewReport(TestDB.Day2);
            // This report must not appear in Day1's month list, which holds only Day1 and Day2.
            db.NewReport(new DateTime(2024, 5, 1), "Design", 100);

            var list = db.Get<NippoListModel>();
            list.NippoType = "Nippo";
            list.Update(TestDB.Day1);
            Assert.Equal(new[] { TestDB.Day1, TestDB.Day2 }, list.NippoItems.Select(item => item.Date));
            Assert.Equal("4.50H (0.50H)", list.NippoItems[0].WorkTime);
            Assert.Equal("Design, Meeting", list.NippoItems[0].WorkOverview);
            // A report with no works shows zero hours and an empty overview.
            Assert.Equal("0.00H (0.00H)", list.NippoItems[1].WorkTime);
            Assert.Equal("", list.NippoItems[1].WorkOverview);

            // Day mode lists only the reports of the date passed to Update.
            list.Mode = NippoListModel.NippoListMode.Day;
            list.Update(TestDB.Day2);
            Assert.Equal(TestDB.Day2, list.NippoItems.Single().Date);
        }

        [Fact]
        public void OverviewIsCutAt75InUpdateAndUpdateItem()
        {
            var db = new TestDB();
            var model = db.NewReport(TestDB.Day1, new string('a', 50), 100);
            var list = db.Get<NippoListModel>();
            list.NippoType = "Nippo";
            list.Update(TestDB.Day1);
            // 50 characters is under the limit of 75, so the overview is kept whole.
            Assert.Equal(new string('a', 50), list.NippoItems[0].WorkOverview);

            model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = new string('b', 50), OutputFlag = 1, TimeBase = 200 });
            list.UpdateItem(model.NippoData.ID);
            // The joined names are 50 + 2 + 50 = 102 characters. The first 75 are kept and "..."
            // is added, giving 78.
            var expected = (new string('a', 50) + ", " + new string('b', 50)).Substring(0, 75) + "...";
            Assert.Equal(expected, list.NippoItems[0].WorkOverview);
            // Both works count, 100 + 200 = 300, which is 3.00H.
            Assert.Equal("3.00H (0.00H)", list.NippoItems[0].WorkTime);
            // A full Update must give the same cut text as UpdateItem.
            list.Update(TestDB.Day1);
            Assert.Equal(expected, list.NippoItems[0].WorkOverview);

            // Index 1 is removed first so that index 0 still names the first work.
            model.WorkData.Remove(model.WorkData[1]);
            model.WorkData.Remove(model.WorkData[0]);
            list.UpdateItem(model.NippoData.ID);
            Assert.Equal("", list.NippoItems[0].WorkOverview);
        }

        [Fact]
        public void SearchFindsWorksByKeywordInTheRangeWithEitherBoundOff()
        {
            var db = new TestDB();
            db.NewReport(TestDB.Day1, "Design", 300);
            db.NewReport(TestDB.Day2, "Meeting", 100).WorkData[0].GyomuDetail = "design review";
            db.NewReport(TestDB.Day3, "DESIGN", 100);

            var search = db.Get<SearchControlViewModel>();
            // "design" has to match "Design", the detail "design review" and "DESIGN" alike, so
            // the match ignores case and also searches work details.
            search.Keyword = "design";
            search.StartDate = TestDB.Day2;
            search.EndDate = TestDB.Day2;
            search.SearchCommand.Execute(null);
            // With both bounds on Day2, only that day's Meeting is found.
            Assert.Equal(new[] { "Meeting" }, search.SearchModel.SearchResult.Select(work => work.GyomuName));

            search.EnableFrom = false;
            search.SearchCommand.Execute(null);
            // With the lower bound off, everything up to Day2 is found, in date order.
            Assert.Equal(new[] { "Design", "Meeting" }, search.SearchModel.SearchResult.Select(work => work.GyomuName));

            search.EnableFrom = true;
            search.EnableTill = false;
            search.SearchCommand.Execute(null);
            // With the upper bound off, everything from Day2 on is found.
            Assert.Equal(new[] { "Meeting", "DESIGN" }, search.SearchModel.SearchResult.Select(work => work.GyomuName));
        }

        [Fact]
        public void MemoPagesAreNumberedPerReport()
        {
            var db = new TestDB();
            var first = db.NewReport(TestDB.Day1).NippoData.ID;
            var second = db.NewReport(TestDB.Day2).NippoData.ID;
            var memos = new MemoDataQuery(db.Connector);

            // GetNewPageNo gives the next page number within one report, so these two memos become
            // pages 1 and 2.
            memos.AddMemoData(first, (int)memos.GetNewPageNo(first), "page 1");
            memos.AddMemoData(first, (int)memos.GetNewPageNo(first), "page 2");
            // The second report starts again at page 1, whatever the first report holds.
            Assert.Equal(1, memos.GetNewPageNo(second));
            var memoId = memos.AddMemoData(second, (int)memos.GetNewPageNo(second), "other");
            // Memo ids run across all reports, so the third memo stored gets id 3.
            Assert.Equal(3, memoId);

            var page = memos.SelectMemoData(second).Single();
            page.Content = "edited";
            memos.UpdateMemoData(page);
            // Updating the second report's memo leaves the first report's pages unchanged.
            Assert.Equal(new[] { 1, 2 }, memos.SelectMemoData(first).Select(memo => memo.Page));
            Assert.Equal("edited", memos.SelectMemoData(second).Single().Content);
        }

        [Fact]
        public void ToolBarMovesTheDateAndRaisesModeAndCommandEvents()
        {
            var db = new TestDB();
            var toolBar = db.Get<ToolBarControlViewModel>();
            // Starting on Day2, one step back reaches Day1 and two steps forward reach Day3, so
            // the three days are consecutive.
            toolBar.DateSelectModel = new DateSelectModel() { SelectedDate = TestDB.Day2 };
            var commands = new List<string>();
            var modeChanges = 0;
            toolBar.OnCommand += commands.Add;
            toolBar.OnSelectedItemChanged += (sender, e) => modeChanges++;

            toolBar.PrevDayCommand.Execute(null);
            Assert.Equal(TestDB.Day1, toolBar.DateSelectModel.SelectedDate);
            toolBar.NextDayCommand.Execute(null);
            toolBar.NextDayCommand.Execute(null);
            Assert.Equal(TestDB.Day3, toolBar.DateSelectModel.SelectedDate);
            // Each command raises OnCommand with its name, in the order the commands ran.
            Assert.Equal(new[] { "prevDay", "nextDay", "nextDay" }, commands);

            toolBar.SelectedItem = "dateselect";
            toolBar.SelectedItem = "search";
            Assert.Equal(1, modeChanges);
        }
    }
}
