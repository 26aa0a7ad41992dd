/*
 * Runs the report library against one SQLite file. It builds the MEF container for the program's
 * folder with a connector to the file and installs or updates the Core tables. It then opens the
 * day's "Nippo" report, or creates one after the last earlier report, and adds one work per
 * name=hours argument. Finally it prints the month's list, a search for the first work's name, the
 * report rendered through a Razor template and the checker's result. The model, list, search and
 * formatter are all taken from the container that was given this connector.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Views;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using NippoDataLib.SQLite.Queries;
using NippoDataLib.SQLite.ViewModels;

namespace NippoExample
{
    /// <summary>
    /// Does the program's part for the report library: NippoExample.exe file.db yyyy-MM-dd name=hours ...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: NippoExample.exe file.db yyyy-MM-dd [name=hours ...]");
                return 1;
            }
            var date = DateTime.ParseExact(args[1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The plugin assemblies and the Templates folder are looked up next to the executable.
            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var connector = new DBConnector(args[0]);
            var container = SharedDIContainer.GetContainer(folder, connector);

            // InstallDB is called for Core with a null version, and its update messages go
            // straight to the console.
            Console.WriteLine("Database " + ComponentManager.InstallDB(connector, "Nippo", ComponentManager.CoreComponentName, null, Console.WriteLine));

            var model = container.GetExportedValue<NippoDataModel>();
            // Only the first report of the type on that date is opened.
            var today = new NippoDataQuery(connector).LoadNippoData(date, "Nippo").FirstOrDefault();
            if (today != null)
            {
                model.Open(today.ID);
            }
            else
            {
                var newNippo = container.GetExportedValue<NewNippoModel>();
                newNippo.NippoType = "Nippo";
                // last?.ID passes null when there is no earlier report of the type.
                newNippo.FindLastNippoData(date, last => model.Create(date, last?.ID, "Nippo"));
            }
            foreach (var work in args.Skip(2).Select(arg => arg.Split('=')))
            {
                // Hours are stored in hundredths and truncated by the cast. "1.5" gives 150, and
                // "1.255" gives 125.5, which becomes 125.
                model.WorkData.Add(new DBWorkView() { NippoID = model.NippoData.ID, GyomuName = work[0], OutputFlag = 1, TimeBase = (int)(decimal.Parse(work[1], CultureInfo.InvariantCulture) * 100) });
            }

            var list = container.GetExportedValue<NippoListModel>();
            list.NippoType = "Nippo";
            list.Update(date);
            Console.WriteLine("\n[" + date.ToString("yyyy/MM") + "]");
            foreach (var item in list.NippoItems)
            {
                Console.WriteLine(item.Date.ToString("yyyy/MM/dd") + " " + item.WorkTime + " " + item.WorkOverview);
            }

            var search = container.GetExportedValue<SearchControlViewModel>();
            search.Keyword = model.WorkData.Select(work => work.GyomuName).FirstOrDefault();
            // With both bounds off, the search covers every date.
            search.EnableFrom = false;
            search.EnableTill = false;
            search.SearchCommand.Execute(null);
            Console.WriteLine("\n[search: " + search.Keyword + "]");
            foreach (var work in search.SearchModel.SearchResult)
            {
                // NippoDate holds ticks, so it is turned back into a DateTime for printing.
                Console.WriteLine(new DateTime(work.NippoDate).ToString("yyyy/MM/dd") + " " + work.GyomuName);
            }

            Console.WriteLine("\n[text]");
            Console.WriteLine(container.GetExportedValue<NippoFormatter>().GetText(Path.Combine(folder, "Templates", "NippoTemplate.cshtml")));

            // The checker is built directly around the open model rather than taken from the
            // container.
            var checker = new NippoCheckerModel() { NippoDataModel = model, IsTimeVisible = true };
            Console.WriteLine("[check] " + (checker.Check() ? "OK" : "\n" + checker.GetMessageText()));
            return 0;
        }
    }
}
