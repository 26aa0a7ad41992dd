/*
 * Declares the visitor that is handed a SQLite connection and the callback for progress messages.
 */
using System.Data.SQLite;
using System.Data.Linq;

namespace NippoDataLib.SQLite.Core
{
    public interface ISQLiteDBVisitor
    {
        void SetConnection(SQLiteConnection connection);
    }

    public delegate void UpdateMessageHandler(string message);
}
