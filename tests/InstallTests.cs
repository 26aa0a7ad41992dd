/*
 * xUnit tests of installing and updating the database through ComponentManager, each on its own
 * TestDB. They check that a new file starts at Core 2.0 and a second install leaves it alone, and
 * that a 1.0 file is updated to 2.0 with its data carried over. They also check that the tables
 * enforce their keys and foreign-key actions, that another component's version is recorded and
 * removed beside Core, and that DBVersion compares major before minor.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Queries;
using Xunit;

namespace NippoDataLib.Tests
{
    public class InstallTests
    {
        [Fact]
        public void NewFileIsCreatedAtTheCurrentLayoutAndThenLeftAsItIs()
        {
            var db = new TestDB();
            Assert.Equal("2.0", ComponentManager.GetInstalledVersion(db.Connector, "Core").ToString());

            var messages = new List<string>();
            Assert.Equal("2.0", ComponentManager.InstallDB(db.Connector, "Nippo", "Core", null, messages.Add).ToString());
            // No messages means no update step ran on a file that was already at 2.0.
            Assert.Empty(messages);

            var model = db.NewReport(TestDB.Day1, "Design", 300);
            // The memo table exists in a new file, and the first memo gets id 1.
            Assert.Equal(1, new MemoDataQuery(db.Connector).AddMemoData(model.NippoData.ID, 1, "memo"));
        }

        [Fact]
        public void OldFileIsUpdatedStepByStepWithSameNamedWorksLinked()
        {
            // v1_0 makes TestDB write a file in the 1.0 layout, which the later expectations
            // depend on.
            var db = new TestDB(v1_0: true);
            Assert.Equal("1.0", ComponentManager.GetInstalledVersion(db.Connector, "Core").ToString());

            var messages = new List<string>();
            Assert.Equal("2.0", ComponentManager.InstallDB(db.Connector, "Nippo", "Core", null, messages.Add).ToString());
            // Update steps reported progress through the handler, unlike on the new file.
            Assert.NotEmpty(messages);
            Assert.Equal("2.0", ComponentManager.GetInstalledVersion(db.Connector, "Core").ToString());

            var works = new WorkDataQuery(db.Connector);
            Assert.Equal(1, works.LoadWorkDataFromWorkId(4).WorkLink);
            Assert.Null(works.LoadWorkDataFromWorkId(1).WorkLink);
            Assert.Null(works.LoadWorkDataFromWorkId(2).WorkLink);
            Assert.Equal(1, works.LoadWorkDataFromWorkId(3).IsRestItem);
            Assert.Equal(4, works.LoadWorkDataFromWorkId(4).WorkOrder);

            var reports = new NippoDataQuery(db.Connector);
            Assert.Equal(2, reports.LoadNippoData(1).SendFlag);
            Assert.Equal(1, reports.LoadNippoData(2).SendFlag);
            Assert.Equal("Nippo", reports.LoadNippoData(2).NippoType);
            // Base plus overtime is 450, which is 4.50 hours in hundredths.
            Assert.Equal(450, reports.LoadNippoTimeData(2).TimeBase + reports.LoadNippoTimeData(2).TimeOver);

            var memos = new MemoDataQuery(db.Connector);
            memos.AddMemoData(2, 1, "memo");
            // Memos can be stored only after the update has added their table.
            Assert.Equal("memo", memos.SelectMemoData(2).Single().Content);
        }

        [Fact]
        public void TablesKeepTheirKeysAndForeignKeys()
        {
            var db = new TestDB();
            var model = db.NewReport(TestDB.Day1, "Design", 300);
            var nippoId = model.NippoData.ID;
            var works = new WorkDataQuery(db.Connector);
            var memos = new MemoDataQuery(db.Connector);
            memos.AddMemoData(nippoId, 1, "memo");

            // NippoID nippoId + 1 names no report, since only one exists, so the insert fails on
            // the foreign key.
            Assert.ThrowsAny<Exception>(() => new WorkDataQuery(db.Connector).MakeWorkData(new DBWorkData() { NippoID = nippoId + 1 }));
            // This separate raw connection is used to prove the primary key on NIPPO_DATA. An
            // insert that reuses an existing ID must fail.
            using (var connection = new SQLiteConnection("Data Source=" + db.FilePath))
            {
                var insert = "INSERT INTO NIPPO_DATA (ID, NIPPO_TYPE, USERNAME, NIPPODATE, AM_REST, PM_REST, HEADER, FOOTER, NEXT_SCHEDULE, OTHER, TO_ADDR, CC_ADDR, BCC_ADDR, SIGNATURE, HOLIDAY_FLAG, FUSEN_MODE_FLAG, SEND_FLAG)"
                    + " VALUES (?, '', '', 0, 0, 0, '', '', '', '', '', '', '', '', 0, 0, 0);";
                var command = new SQLiteCommand(insert, connection.OpenAndReturn());
                command.Parameters.Add(new SQLiteParameter("ID", nippoId));
                Assert.ThrowsAny<Exception>(() => command.ExecuteNonQuery());
            }

            // A work that links to a deleted one is set free; the report's memos go with it.
            var next = db.NewReport(TestDB.Day2);
            // The next report gets a work linked to the first report's only work.
            next.ReferenceAdd(next.NippoData.ID, model.WorkData.Single());
            // Deleting the first report must clear that link and take its memos with it, as the
            // foreign keys' ON DELETE actions require.
            new NippoDataQuery(db.Connector).DeleteNippoData(nippoId);
            Assert.Null(works.LoadWorkDataFromWorkId(next.WorkData.Single().ID).WorkLink);
            Assert.Empty(memos.SelectMemoData(nippoId));
        }

        [Fact]
        public void ComponentIsRecordedAtItsVersionAndRemoved()
        {
            var db = new TestDB();
            // A component that was never installed has no row, so its version is null.
            Assert.Null(ComponentManager.GetInstalledVersion(db.Connector, "Help"));

            // Help is installed at an explicit 1.0 with no message handler.
            Assert.Equal("1.0", ComponentManager.InstallDB(db.Connector, "Help", "Help", new DBVersion(1, 0), null).ToString());
            Assert.Equal("1.0", ComponentManager.GetInstalledVersion(db.Connector, "Help").ToString());

            ComponentManager.UninstallDB(db.Connector, "Help");
            Assert.Null(ComponentManager.GetInstalledVersion(db.Connector, "Help"));
            // DeleteVersion removes rows by COMPONENT_NAME, so Core's row stays at 2.0.
            Assert.Equal("2.0", ComponentManager.GetInstalledVersion(db.Connector, "Core").ToString());
        }

        [Fact]
        public void VersionsCompareByMajorThenMinor()
        {
            Assert.True(new DBVersion(1, 3).CompareTo(new DBVersion(2, 0)) < 0);
            // Minor versions compare as numbers, not text, so 1.10 is later than 1.3.
            Assert.True(new DBVersion(1, 10).CompareTo(new DBVersion(1, 3)) > 0);
            Assert.Equal(0, new DBVersion(2, 0).CompareTo(new DBVersion(2, 0)));
        }
    }
}
