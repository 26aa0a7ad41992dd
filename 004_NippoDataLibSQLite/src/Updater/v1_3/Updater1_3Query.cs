/*
 * Adds SEND_FLAG to NIPPO_DATA with default 2, so every existing row starts with that value. It
 * then finds the highest ID whose NIPPODATE is below DateTime.MaxValue ticks and sets that row's
 * flag to 1. Each of the three phases opens the connection, enables foreign keys, runs its
 * statement and closes the connection again. The phases must run in this order, because the UPDATE
 * needs the column that the first phase adds.
 */
using System;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core;
using System.Data.Linq;
using System.Data.SQLite;

namespace NippoDataLib.SQLite.Updater.v1_3
{
    class Updater1_3Query
        : DBQueryBase
    {
        public Updater1_3Query(IDBConnector connector)
            : base(connector)
        {}

        public void Update()
        {
            var columns = new System.Collections.Generic.List<string>();
            // Default 2 fills the new column for every existing row; within this method only the
            // single row chosen below is changed to 1.
            columns.Add("ALTER TABLE NIPPO_DATA ADD COLUMN SEND_FLAG INT NOT NULL DEFAULT 2;");

            var dc = new DataContext(Connection); // Linqトランザクション用

            // Overwritten by GetLastNippoData before it is read.
            var id = Int64.MinValue;

            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                //テーブル内容の更新
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                //カラムの追加
                foreach (var column in columns)
                {
                    cmd.CommandText = column;
                    cmd.ExecuteNonQuery();
                }

                dc.SubmitChanges();
                Connection.Close();
            }

            // 変数IDが更新されていなければnothing
            id = GetLastNippoData(DateTime.MaxValue);

            // -1 means the table is empty or no row matched, and in that case no row is flagged.
            if (id != -1)
            {
                //一旦送信済みにする
                using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
                {
                    //テーブル内容の更新
                    cmd.CommandText = "PRAGMA foreign_keys = ON;";
                    cmd.ExecuteNonQuery();

                    // The ? placeholders are bound by position in the order the parameters are
                    // added, so SEND_FLAG must be added before ID; the names are used only to set
                    // the values.
                    string sql = "UPDATE NIPPO_DATA SET SEND_FLAG=? WHERE ID=?";

                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("SEND_FLAG", System.Data.DbType.Int32));
                    cmd.Parameters.Add(new SQLiteParameter("ID", System.Data.DbType.Int64));
                    cmd.Parameters["SEND_FLAG"].Value = 1;
                    cmd.Parameters["ID"].Value = id;

                    cmd.Prepare();

                    cmd.ExecuteNonQuery();

                    Connection.Close();
                }
            }
        }

        public long GetLastNippoData(DateTime today)
        {
            // NIPPODATE is compared against tick counts. With DateTime.MaxValue the bound is
            // 3155378975999999999, which admits every row holding a smaller value.
            var lastdate = today.Ticks;
            var id = -1L;

            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                //テーブル内容の更新
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                string sql = "select MAX(ID) from NIPPO_DATA where NIPPODATE < ?;";

                cmd.CommandText = sql;
                cmd.Parameters.Add(new SQLiteParameter("NIPPODATE", System.Data.DbType.Int64));
                cmd.Parameters["NIPPODATE"].Value = lastdate;
                cmd.Prepare();

                var result = cmd.ExecuteScalar();
                // MAX over no rows yields SQL NULL, which arrives as DBNull.Value, so id stays -1.
                if (result != null && result != DBNull.Value)
                {
                    id = (long)result;
                }

                Connection.Close();
            }

            return id;
        }
    }
}
