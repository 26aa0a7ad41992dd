/*
 * Applies the 1.1 schema change to an SQLite database. It adds seven integer columns to WORK_DATA,
 * each NOT NULL with DEFAULT 0 so that existing rows get a value. It then drops WORK_VIEW and
 * recreates it from the DBWorkView model's create query. The statements are collected in order and
 * run one by one on a single command over the connection inherited from DBQueryBase, which is
 * opened first and closed at the end.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Models;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SQLite;

namespace NippoDataLib.SQLite.Updater.v1_1
{
    class Updater1_1Query
        : DBQueryBase
    {
        public Updater1_1Query(IDBConnector connector)
            : base(connector)
        {
        }

        public bool Update()
        {
            var columns = new List<string>();
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN INDENT_COUNT INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_SHOW_CHILDREN INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_SHOW_CONTENT INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_POS_X INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_POS_Y INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_WIDTH INT NOT NULL DEFAULT 0;");
            columns.Add("ALTER TABLE WORK_DATA ADD COLUMN MINDMAP_HEIGHT INT NOT NULL DEFAULT 0;");

            // The view is dropped only after the ALTERs, so it is rebuilt against WORK_DATA with
            // the new columns already in place. DROP VIEW without IF EXISTS raises an SQLite error
            // if WORK_VIEW is absent.
            columns.Add("DROP VIEW WORK_VIEW;");
            columns.Add(DBWorkView.GetCreateQuery(typeof(DBWorkView)));

            var dc = new DataContext(Connection); // Linqトランザクション用

            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                //テーブル内容の更新
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                // Foreign-key enforcement is a per-connection SQLite setting, so it is switched on
                // for this connection before anything else runs.
                cmd.ExecuteNonQuery();

                //カラムの追加
                foreach (var column in columns)
                {
                    cmd.CommandText = column;
                    // A failing statement throws and stops the loop, and statements that already
                    // ran stay applied.
                    cmd.ExecuteNonQuery();
                }

                dc.SubmitChanges();
                Connection.Close();
            }

            // Returns true whenever it gets this far; failures show up only as exceptions.
            return true;
        }
    }
}
