/*
 * Reads, writes and removes per-component version rows in the VERSION table. Each call opens the
 * connector's connection and closes it before returning. The read and write paths first ask
 * HasComponentName which layout the file has. On a table without COMPONENT_NAME, only Core has a
 * version, and updates have no WHERE.
 */
using System.Data.SQLite;
using NippoDataLib.SQLite.Core.Models;

namespace NippoDataLib.SQLite.Core.Queries
{
    /// <summary>
    /// The VERSION table: one row per component. Before 2.0 it has no COMPONENT_NAME and its one
    /// row is the report tables' version, which the 2.0 step names 'Core'.
    /// </summary>
    internal class VersionQuery : DBQueryBase
    {
        public VersionQuery(IDBConnector connector) : base(connector)
        {
        }

        /// <summary>
        /// The component's version, null when the file has no VERSION table or no row for it.
        /// </summary>
        public DBVersion GetVersion(string componentName)
        {
            DBVersion version = null;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='VERSION';";
                // System.Data.SQLite returns COUNT(*) as Int64, so the cast is to long.
                if ((long)cmd.ExecuteScalar() > 0)
                {
                    var named = HasComponentName(cmd);
                    // On an unnamed table, any component other than Core gets null, because the
                    // single row belongs to Core.
                    if (named || componentName == ComponentManager.CoreComponentName)
                    {
                        cmd.CommandText = "SELECT MAJOR_VERSION, MINOR_VERSION FROM VERSION" + (named ? " WHERE COMPONENT_NAME=?;" : ";");
                        cmd.Parameters.Add(new SQLiteParameter("COMPONENT_NAME", componentName));
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                version = new DBVersion(reader.GetInt32(0), reader.GetInt32(1));
                            }
                        }
                    }
                }
                // The connection is closed on every path that returns normally, whether or not a
                // row was found.
                Connection.Close();
            }
            return version;
        }

        /// <summary>
        /// Records the component's version, making the VERSION table and the row when missing.
        /// </summary>
        public void SetVersion(string componentName, DBVersion version)
        {
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                // IF NOT EXISTS gives a new file the named layout but leaves an older table as it
                // was. That is why the column check still follows.
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS VERSION (COMPONENT_NAME TEXT NOT NULL, MAJOR_VERSION INT NOT NULL, MINOR_VERSION INT NOT NULL);";
                cmd.ExecuteNonQuery();

                var named = HasComponentName(cmd);
                // HasComponentName overwrote CommandText, so the UPDATE text is set after that
                // call. On an unnamed table, this UPDATE rewrites every row whatever the component
                // name.
                cmd.CommandText = "UPDATE VERSION SET MAJOR_VERSION=?, MINOR_VERSION=?" + (named ? " WHERE COMPONENT_NAME=?;" : ";");
                cmd.Parameters.Add(new SQLiteParameter("MAJOR_VERSION", version.Major));
                cmd.Parameters.Add(new SQLiteParameter("MINOR_VERSION", version.Minor));
                cmd.Parameters.Add(new SQLiteParameter("COMPONENT_NAME", componentName));
                // No row changed means the component has no row yet. The INSERT reuses the same
                // three parameters, whose order matches its column list: major, minor, name.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = "INSERT INTO VERSION (MAJOR_VERSION, MINOR_VERSION, COMPONENT_NAME) VALUES (?, ?, ?);";
                    cmd.ExecuteNonQuery();
                }
                Connection.Close();
            }
        }

        public void DeleteVersion(string componentName)
        {
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "DELETE FROM VERSION WHERE COMPONENT_NAME=?;";
                cmd.Parameters.Add(new SQLiteParameter("COMPONENT_NAME", componentName));
                cmd.ExecuteNonQuery();
                Connection.Close();
            }
        }

        private static bool HasComponentName(SQLiteCommand cmd)
        {
            cmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('VERSION') WHERE name='COMPONENT_NAME';";
            return (long)cmd.ExecuteScalar() > 0;
        }
    }
}
