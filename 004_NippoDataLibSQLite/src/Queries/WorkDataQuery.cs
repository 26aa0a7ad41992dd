using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.SqlClient;
using System.Data.SQLite;
using System.Linq;

namespace NippoDataLib.SQLite.Queries
{
    public class WorkDataQuery : DBQueryBase
    {
        public WorkDataQuery(IDBConnector connector)
            : base(connector)
        {

        }

        public bool UpdateWorkData(DBWorkData dbWorkData)
        {
            var id = dbWorkData.ID;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                var dc = new DataContext(Connection);
                var works = dc.GetTable<DBWorkData>().Where(row => row.ID == id);
                // If no row has this ID, nothing changes and the method still returns true.
                // Otherwise SubmitChanges writes whatever the context tracked as modified by
                // SetValue.
                if (works.Any())
                {
                    works.SingleOrDefault().SetValue(dbWorkData);
                }

                dc.SubmitChanges();

                Connection.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns one past the current maximum ID, or 1 for an empty table. For example, existing
        /// IDs 3 and 7 give 8, and gaps left by deleted rows are not reused. The ID is only taken
        /// once the caller actually inserts a row with it.
        /// </summary>
        public long GetNewWorkId()
        {
            long id = 0;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                IQueryable<long> items = dc.GetTable<DBWorkData>().Select(row => row.ID);

                // Max over no rows has no value to return, so the empty table is handled as its
                // own case.
                if (items.Count() == 0)
                {
                    id = 1;
                }
                else
                {
                    id = items.Max() + 1;
                }
                Connection.Close();
            }

            return id;
        }

        /// <summary>
        /// 情報DB更新を行い、ワークIDをかえす
        /// </summary>
        /// <param name="dbWorkData"></param>
        /// <returns></returns>
        public long MakeWorkData(DBWorkData dbWorkData)
        {
            var dc = new DataContext(Connection);

            // Any ID the caller put on dbWorkData is overwritten here.
            dbWorkData.ID = this.GetNewWorkId();
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                dc.GetTable<DBWorkData>().InsertOnSubmit(dbWorkData);
                dc.SubmitChanges();

                Connection.Close();
            }

            return dbWorkData.ID;
        }

        /// <summary>
        /// 指定した日報Idのワーク情報を取得する
        /// </summary>
        /// <param name="nippoId"></param>
        /// <returns></returns>
        public List<DBWorkView> LoadWorkViewFromNippoId(long nippoId)
        {
            var retWorkDatas = new List<DBWorkView>();
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkView>();
                // Rows come back ordered by WorkOrder. When nothing matches, the empty list
                // created above is returned, never null.
                var workOrders = table.Where(row => row.NippoID == nippoId).OrderBy(row => row.WorkOrder);
                if (workOrders.Any())
                {
                    retWorkDatas = workOrders.ToList();
                }
                Connection.Close();
            }
            return retWorkDatas;
        }

        public DBWorkView LoadWorkViewFromWorkId(long workId)
        {
            DBWorkView dbWorkView = null;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkView>();
                // SingleOrDefault throws if more than one row shares the ID. When no row matches,
                // the method returns null.
                var works = table.Where(row => row.ID == workId);
                if (works.Any())
                {
                    dbWorkView = works.SingleOrDefault();
                }
                Connection.Close();
            }
            return dbWorkView;
        }

        /// <summary>
        /// 指定した日報Idのワーク情報を取得する
        /// </summary>
        /// <param name="nippoId"></param>
        /// <returns></returns>
        public List<DBWorkData> LoadWorkDataFromNippoId(long nippoId)
        {
            var retWorkDatas = new List<DBWorkData>();
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkData>();
                // Same lookup as LoadWorkViewFromNippoId, but it returns the raw table rows rather
                // than the view rows.
                var workOrders = table.Where(row => row.NippoID == nippoId).OrderBy(row => row.WorkOrder);
                if (workOrders.Any())
                {
                    retWorkDatas = workOrders.ToList();
                }
                Connection.Close();
            }
            return retWorkDatas;
        }

        public DBWorkData LoadWorkDataFromWorkId(long workId)
        {
            DBWorkData dbWorkData = null;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkData>();
                var works = table.Where(row => row.ID == workId);
                if (works.Any())
                {
                    dbWorkData = works.SingleOrDefault();
                }
                Connection.Close();
            }
            return dbWorkData;
        }

        /// <summary>
        /// 指定した業務内容に該当するワークIdのリストを返す
        /// </summary>
        /// <param name="strSearch"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTill"></param>
        /// <returns></returns>
        public List<long> FindWorkId(string strSearch, DateTime dateFrom, DateTime dateTill)
        {
            // Both bounds are inclusive tick comparisons. A dateTill at midnight therefore
            // excludes any later time on that same day.
            var tickFrom = dateFrom.Ticks;
            var tickTill = dateTill.Ticks;
            var retWorkDatas = new List<long>();
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkView>();
                IQueryable<long> works = null;
                if (strSearch == null)
                {
                    // A null strSearch applies no text filter. Rows whose GyomuName is empty are
                    // dropped in both branches.
                    works = table.Where(row => !SqlMethods.Like(row.GyomuName, "") && row.NippoDate >= tickFrom && row.NippoDate <= tickTill).OrderBy(row => row.NippoDate)
                    .ThenBy(row => row.WorkOrder).Select(row => row.ID);
                }
                else
                {
                    // Matching is case-insensitive because both sides are upper-cased. It finds
                    // strSearch as a substring of either GyomuName or GyomuDetail, and the results
                    // are ordered by date, then by WorkOrder.
                    works = table.Where(row => !SqlMethods.Like(row.GyomuName, "") &&
                    (row.GyomuName.ToUpper().Contains(strSearch.ToUpper()) || row.GyomuDetail.ToUpper().Contains(strSearch.ToUpper())) &&
                    row.NippoDate >= tickFrom && row.NippoDate <= tickTill).OrderBy(row => row.NippoDate)
                    .ThenBy(row => row.WorkOrder).Select(row => row.ID);
                }
                if (works.Any())
                {
                    retWorkDatas = works.ToList();
                }
                Connection.Close();
            }
            return retWorkDatas;
        }

        /// <summary>
        /// 指定した業務内容に該当するワーク情報を返す
        /// </summary>
        /// <param name="strSearch"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTill"></param>
        /// <returns></returns>
        public ObservableCollection<DBWorkView> FindWorkData(string strSearch, DateTime dateFrom, DateTime dateTill)
        {
            // Applies the same filters and ordering as FindWorkId but returns whole view rows in
            // an ObservableCollection.
            var tickFrom = dateFrom.Ticks;
            var tickTill = dateTill.Ticks;
            var retWorkDatas = new ObservableCollection<DBWorkView>();
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var table = dc.GetTable<DBWorkView>();
                IQueryable<DBWorkView> works = null;
                if (strSearch == null)
                {
                    works = table.Where(row => !SqlMethods.Like(row.GyomuName, "") && row.NippoDate >= tickFrom && row.NippoDate <= tickTill).OrderBy(row => row.NippoDate)
                    .ThenBy(row => row.WorkOrder);
                }
                else
                {
                    works = table.Where(row => !SqlMethods.Like(row.GyomuName, "") &&
                    (row.GyomuName.ToUpper().Contains(strSearch.ToUpper()) || row.GyomuDetail.ToUpper().Contains(strSearch.ToUpper())) &&
                    row.NippoDate >= tickFrom && row.NippoDate <= tickTill).OrderBy(row => row.NippoDate)
                    .ThenBy(row => row.WorkOrder);
                }
                if (works.Any())
                {
                    retWorkDatas = new ObservableCollection<DBWorkView>(works);
                }
                Connection.Close();
            }
            return retWorkDatas;
        }

        /// <summary>
        /// Sums TimeOver for output-flagged, non-holiday rows dated from dateFrom up to, but not
        /// including, today. The sum is then divided by 100; for example, a raw total of 250 gives
        /// 2.5.
        /// </summary>
        public decimal GetTotalOvertime(DateTime dateFrom, DateTime today)
        {
            var tickFrom = dateFrom.Ticks;
            var tickToday = today.Ticks;
            var totalRemain = 0m;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var works = dc.GetTable<DBWorkView>().Where(row => row.NippoDate < tickToday && row.NippoDate >= tickFrom && row.OutputFlag > 0 && row.HolidayFlag == 0);
                // Sum over no rows has no value, so an empty match returns 0 instead.
                if (works.Any())
                {
                    totalRemain = works.Sum(item => item.TimeOver) / 100m;
                }
                else
                {
                    totalRemain = 0;
                }
                Connection.Close();
            }
            return totalRemain;
        }

        /// <summary>
        /// Uses the same half-open date range, but counts holiday-flagged rows and adds base time
        /// to overtime. For example, a TimeBase of 800 and a TimeOver of 100 give 9.0.
        /// </summary>
        public decimal GetTotalHoliday(DateTime dateFrom, DateTime today)
        {
            var tickFrom = dateFrom.Ticks;
            var tickToday = today.Ticks;
            var totalRemain = 0m;
            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                var dc = new DataContext(Connection);
                var works = dc.GetTable<DBWorkView>().Where(row => row.NippoDate < tickToday && row.NippoDate >= tickFrom && row.OutputFlag > 0 && row.HolidayFlag > 0);
                if (works.Any())
                {
                    int totalOver = works.Sum(item => item.TimeOver);
                    int totalBase = works.Sum(item => item.TimeBase);
                    totalRemain = (totalOver + totalBase) / 100m;
                }
                else
                {
                    totalRemain = 0;
                }
                Connection.Close();
            }
            return totalRemain;
        }

        public bool DeleteWorkData(long workId)
        {
            // Loaded before the connection opens here, since the load opens and closes the
            // connection itself; a missing ID leaves this null, and nothing is deleted.
            var workData = this.LoadWorkDataFromWorkId(workId);
            var ret = false;

            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                // Before the row is removed, rows whose WORK_LINK points at it are repointed to
                // this row's own WorkLink. For example, if A links to B and B links to C, deleting
                // B leaves A linked to C.
                if (workData?.WorkLink != null)
                {
                    string sql = "UPDATE WORK_DATA SET WORK_LINK=? WHERE WORK_LINK=?";
                    cmd.CommandText = sql;
                    // The values bind positionally to the ? placeholders in the order the
                    // parameters are added; the names are used only to look them up here.
                    cmd.Parameters.Add(new SQLiteParameter("WORK_LINK", DbType.Int64));
                    cmd.Parameters.Add(new SQLiteParameter("WORK_LINK2", DbType.Int64));
                    cmd.Parameters["WORK_LINK"].Value = workData.WorkLink;
                    cmd.Parameters["WORK_LINK2"].Value = workData.ID;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }

                {
                    string sql = "delete from WORK_DATA where ID=?";
                    cmd.CommandText = sql;
                    cmd.Parameters.Add("ID", DbType.Int64);
                    cmd.Parameters[0].Value = workId;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                    Connection.Close();
                }
            }

            return ret;
        }


        /// <summary>
        /// Looks for the most recent WORK_VIEW row with the same GyomuName dated strictly before
        /// nippoDateTicks, and returns null when there is none.
        /// </summary>
        public long? GetLastData(long iD, long nippoDateTicks, string gyomuName)
        {
            long? ret = null;

            using (var cmd = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON;";
                cmd.ExecuteNonQuery();

                // Sorting by NIPPODATE descending with LIMIT 1 picks the latest earlier date. If
                // several rows share that date, which one is returned is not defined.
                var sql = "select ID from WORK_VIEW where NIPPODATE < ? AND GYOMUNAME=? ORDER BY NIPPODATE DESC LIMIT 1;";
                cmd.CommandText = sql;
                cmd.Parameters.Add(new SQLiteParameter("NIPPODATE", DbType.Int64));
                cmd.Parameters["NIPPODATE"].Value = nippoDateTicks;
                cmd.Parameters.Add(new SQLiteParameter("GYOMUNAME", DbType.String));
                cmd.Parameters["GYOMUNAME"].Value = gyomuName;
                cmd.Prepare();

                // WORK_DATA.ID is INT, so the ID comes back as Int32; ExecuteScalar yields null
                // when no row matches, which the cast keeps as null.
                long? lastWorkId = cmd.ExecuteScalar() as int?;
                if (lastWorkId != null)
                {
                    ret = lastWorkId;
                }
                Connection.Close();
            }

            return ret;
        }

    }
}
