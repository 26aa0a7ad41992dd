using System.Diagnostics;
using System.Data.SQLite;
using System.IO;

namespace NippoDataLib.SQLite.Core
{
    /// <summary>
    /// The connector of one database file.
    /// </summary>
    public class DBConnector : IDBConnector
    {
        public DBConnector(string dbFilePath)
        {
            DBFilePath = dbFilePath;
        }

        public string DBFilePath { get; }

        public void GetConnection(ISQLiteDBVisitor visitor)
        {
            visitor.SetConnection(new SQLiteConnection("Data Source=" + DBFilePath));
        }

        /// <summary>
        /// Starts AppReset, which closes this program, copies the backup over this database and
        /// restarts the program.
        /// </summary>
        public void Restore(string dbFilePath)
        {
            var appReset = Path.Combine(Path.GetDirectoryName(typeof(DBConnector).Assembly.Location), "AppReset.exe");
            Process.Start(appReset, string.Format("{0} \"{1}\" \"{2}\"", Process.GetCurrentProcess().Id, dbFilePath, Path.GetFullPath(DBFilePath)));
        }
    }
}
