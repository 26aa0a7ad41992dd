using System;
using System.ComponentModel.Composition.Hosting;
using System.Data.SQLite;
using System.IO;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Views;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NippoDataLib.Tests
{
    /// <summary>
    /// A new database file for one test, joined to the container as the program does: installed
    /// at the current layout, or at 1.0 from v1_0.sql.
    /// </summary>
    public class TestDB
    {
        public static readonly DateTime Day1 = new DateTime(2024, 4, 1);
        public static readonly DateTime Day2 = new DateTime(2024, 4, 2);
        public static readonly DateTime Day3 = new DateTime(2024, 4, 3);

        public static string Folder
        {
            get { return Path.GetDirectoryName(typeof(TestDB).Assembly.Location); }
        }

        public TestDB(bool v1_0 = false)
        {
            FilePath = Path.Combine(Path.GetTempPath(), "nippo-test-" + Guid.NewGuid().ToString("N") + ".db");
            Connector = new DBConnector(FilePath);
            Container = SharedDIContainer.GetContainer(Folder, Connector);
            if (v1_0)
            {
                using (var connection = new SQLiteConnection("Data Source=" + FilePath))
                {
                    new SQLiteCommand(File.ReadAllText(Path.Combine(Folder, "v1_0.sql")), connection.OpenAndReturn()).ExecuteNonQuery();
                }
            }
            else
            {
                ComponentManager.InstallDB(Connector, "Nippo", ComponentManager.CoreComponentName, null, null);
            }
        }

        public string FilePath { get; }
        public DBConnector Connector { get; }
        public CompositionContainer Container { get; }

        public T Get<T>()
        {
            return Container.GetExportedValue<T>();
        }

        /// <summary>
        /// A report of the day, opened in a model of its own, with works given as name and hours.
        /// </summary>
        public NippoDataModel NewReport(DateTime date, params object[] works)
        {
            var model = new NippoDataModel() { DBConnector = Connector };
            model.Create(date, null, "Nippo");
            for (int i = 0; i < works.Length; i += 2)
            {
                model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = (string)works[i], OutputFlag = 1, TimeBase = (int)works[i + 1] });
            }
            return model;
        }
    }
}
