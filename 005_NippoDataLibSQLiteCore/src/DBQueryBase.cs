using System.Data.SQLite;

namespace NippoDataLib.SQLite.Core
{
    /// <summary>
    /// Base of the query classes: the connector hands each query its own connection, which the
    /// query opens and closes itself.
    /// </summary>
    public class DBQueryBase : ISQLiteDBVisitor
    {
        public DBQueryBase(IDBConnector connector)
        {
            connector.GetConnection(this);
        }

        public SQLiteConnection Connection { get; private set; }

        public void SetConnection(SQLiteConnection connection)
        {
            Connection = connection;
        }
    }

    public static class SQLiteCommandExtensions
    {
        /// <summary>
        /// Closes the connection that the command runs on.
        /// </summary>
        public static void Close(this SQLiteCommand command)
        {
            command.Connection.Close();
        }
    }
}
