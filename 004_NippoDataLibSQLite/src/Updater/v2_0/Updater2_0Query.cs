/*
 * Migrates the database schema to version 2.0 and fills in work-item links. Update first runs a
 * fixed list of ALTER, UPDATE, DROP and CREATE statements in order. It then calls SetWorkLink,
 * which reads every work item from WORK_VIEW sorted by GYOMUNAME and NIPPODATE and links each item
 * to the one before it with the same name. The other public methods read NIPPO_DATA and WORK_DATA
 * rows by date range or report ID, and update one WORK_DATA row, on the same connection.
 */
using NippoDataLib.SQLite.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;

namespace NippoDataLib.SQLite.Updater.v2_0
{

    internal class Updater2_0Query : DBQueryBase
    {
        public Updater2_0Query(IDBConnector connector) : base(connector)
        {
        }

        //インストーラーからの呼び出し
        #region InstallUpdater

        public void Update(UpdateMessageHandler handler)
        {
            // The statements run in list order, and that order matters. Each column is added
            // before the UPDATE that fills it. WORK_VIEW is dropped before the views are
            // recreated, because the new view definitions refer to the added columns.
            List<string> QUERY_LIST = new List<string>()
            {
                //VERSION
                "ALTER TABLE VERSION ADD COLUMN COMPONENT_NAME TEXT NOT NULL DEFAULT 'Core';",
                "UPDATE VERSION SET MAJOR_VERSION=2, MINOR_VERSION=0;",

                //NIPPO_DATA
                "ALTER TABLE NIPPO_DATA ADD COLUMN NIPPO_TYPE TEXT NOT NULL DEFAULT 'Nippo';",
                "ALTER TABLE NIPPO_DATA ADD COLUMN BCC_ADDR TEXT NOT NULL DEFAULT '';",

                //WORK_DATA
                "ALTER TABLE WORK_DATA ADD COLUMN WORK_ORDER INT NOT NULL DEFAULT 0;",
                "UPDATE WORK_DATA SET WORK_ORDER=ID;",
                "ALTER TABLE WORK_DATA ADD COLUMN CONTENT_TYPE TEXT NOT NULL DEFAULT 'Text';",
                "ALTER TABLE WORK_DATA ADD COLUMN IS_REST_ITEM INT NOT NULL DEFAULT 0;",
                "UPDATE WORK_DATA SET IS_REST_ITEM=1 WHERE GYOMUNAME='';",
                //WORK_LINKはOr_Nullにする必要あり
                "ALTER TABLE WORK_DATA ADD COLUMN WORK_LINK INT REFERENCES WORK_DATA (ID) ON DELETE SET NULL;",

                "DROP VIEW WORK_VIEW;",
                NippoDataLib.SQLite.DBModels.DBWorkView.GetCreateQuery(typeof(NippoDataLib.SQLite.DBModels.DBWorkView)),
                NippoDataLib.SQLite.DBModels.DBNippoTimeView.GetCreateQuery(),
                NippoDataLib.SQLite.Core.Queries.CoreCreateQuery.GetCreateQuery(typeof(NippoDataLib.SQLite.DBModels.DBMemoData))
            };

            DataContext dataContext = new DataContext(Connection);
            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                foreach (var query in QUERY_LIST)
                {
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
                dataContext.SubmitChanges();
                command.Close();
            }

            // Linking has to run after the statements above, because it needs the WORK_LINK column
            // and the recreated WORK_VIEW.
            SetWorkLink(handler);
        }

        /// <summary>
        /// Relies on the list being sorted by GYOMUNAME and then NIPPODATE. Each item whose name
        /// equals the previous item's name gets WORK_LINK set to that previous item's ID, which
        /// builds a chain. For example, items named A with IDs 3, 7 and 9 give 7→3 and 9→7, and 3
        /// stays unlinked.
        /// </summary>
        private void SetWorkLink(UpdateMessageHandler handler)
        {
            var list = GetAllWorkDataForLink();
            //Work登録の整理
            string pastGyoumu = null;
            // pastGyoumu starts as null, so the first item is never linked.
            int linkId = 0;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                // One prepared UPDATE is reused for every item, and only its two parameter values
                // change per row.
                string query = @"UPDATE WORK_DATA SET WORK_LINK=? WHERE ID=?";

                command.CommandText = query;
                command.Parameters.Add(new SQLiteParameter("WORK_LINK", DbType.Int64));
                command.Parameters.Add(new SQLiteParameter("ID", DbType.Int64));

                int i = 0;
                // Dividing by Count + 1 keeps the reported percentage below 100. For example, 3
                // items give 0%, 25% and 50%.
                int count = list.Count + 1;
                foreach (var item in list)
                {
                    handler?.Invoke($"2.0へのアップデート中です({(i * 100 / count).ToString()}% )");

                    if (item.GyomuName == pastGyoumu)
                    {
                        SetWorkItemLink(item, linkId, command);
                    }
                    // The previous name and ID are updated for every item, whether or not a link
                    // was written.
                    pastGyoumu = item.GyomuName;
                    linkId = item.WorkID;
                    i++;
                }
                command.Close();
            }
        }

        //シェルからの呼び出し
        #region ShellUpdater

        public List<long> FindNippoData(DateTime dateFrom, DateTime dateTill)
        {
            long tickFrom = dateFrom.Ticks;
            long tickTill = dateTill.Ticks;

            List<long> result = new List<long>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                IQueryable<long> idSequence = null;
                // Same inclusive Ticks range as the main query class, but with no report type
                // filter, so reports of every type are returned.
                idSequence = table
                    .Where(row => row.NippoDate >= tickFrom && row.NippoDate <= tickTill)
                    .OrderBy(row => row.NippoDate)
                    .Select(row => row.ID);

                if (idSequence.Any())
                {
                    result = idSequence.ToList();
                }
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns every WORK_DATA row belonging to the report, or an empty list when there are
        /// none.
        /// </summary>
        public List<DBWorkData> LoadWorkDataFromNippoId(long nippoId)
        {

            List<DBWorkData> result = new List<DBWorkData>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBWorkData> table = dc.GetTable<DBWorkData>();

                var query = table.Where(row => row.NippoID == nippoId);
                if (query.Any())
                {
                    result = query.ToList();
                }
                command.Close();
            }

            return result;
        }

        public List<WorkLinkData> GetAllWorkDataForLink()
        {
            List<WorkLinkData> result = new List<WorkLinkData>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();


                SQLiteDataReader reader = null;

                // The sort order here is what makes SetWorkLink link items only to earlier items
                // with the same name.
                string query = "select ID, GYOMUNAME FROM WORK_VIEW ORDER BY GYOMUNAME, NIPPODATE";

                command.CommandText = query;

                command.Prepare();
                reader = command.ExecuteReader();

                while (reader.Read())
                {
                    result.Add(new WorkLinkData()
                    {
                        WorkID = reader.GetFieldValue<int>(0),
                        GyomuName = reader.GetFieldValue<string>(1)
                    });
                }

                //終了処理
                reader.Close();
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// Uses the shared command that SetWorkLink prepared. Only the parameter values are
        /// replaced before each execute.
        /// </summary>
        private void SetWorkItemLink(WorkLinkData item, int linkID, SQLiteCommand command)
        {
            command.Parameters["WORK_LINK"].Value = linkID;
            command.Parameters["ID"].Value = item.WorkID;
            command.Prepare();
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies the argument's values onto the stored row with the same ID and submits the
        /// change. If no row has this ID, nothing is changed.
        /// </summary>
        public bool UpdateWorkData(DBWorkData dbWorkData)
        {
            long id = dbWorkData.ID;

            //DBアクセス
            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                //外部キーON
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();


                DataContext dc = new DataContext(Connection);
                Table<DBWorkData> table = dc.GetTable<DBWorkData>();

                //登録更新
                var query = table.Where(row => row.ID == id);
                if (query.Any())
                {
                    var data = query.SingleOrDefault();
                    data.SetValue(dbWorkData);
                }
                dc.SubmitChanges();

                command.Close();
            }

            return true;
        }

        #endregion ShellUpdater

        #region Models

        /// <summary>
        /// Holds only the fields SetWorkLink needs: the work item's ID and its business name.
        /// </summary>
        public class WorkLinkData
        {
            public string GyomuName { get; set; }

            public int WorkID { get; set; }
        }

        #endregion Models

        #endregion InstallUpdater

    }

}
