/*
 * Reads and writes daily report rows in the NIPPO_DATA table and the DBNippoTimeView view,
 * filtered by report date and report type. Dates are stored and compared as DateTime.Ticks values.
 * Some methods use raw SQLiteCommand SQL. The others build LINQ to SQL queries through a
 * DataContext created on the connection that Connection.OpenAndReturn() opens. Each public method
 * opens its own command and closes it before returning, so calls can be made in any order.
 * MakeNippoData depends on GetNewNippoId to assign the primary key before inserting.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;

namespace NippoDataLib.SQLite.Queries
{

    /// <summary>
    /// 日報登録用クエリー
    /// </summary>
    public class NippoDataQuery : DBQueryBase
    {

        public enum MakeDataResult
        {
            SUCCESS = 0,
            FAIL = 1,
            CONFLICT = 2
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connector"></param>
        public NippoDataQuery(IDBConnector connector) : base(connector)
        {
        }

        /// <summary>
        /// 登録済みの日報の前のデータがあるかどうかをチェックする
        /// </summary>
        /// <param name="today"></param>
        /// <returns></returns>
        public long GetLastData(DateTime today, string type)
        {

            //指定された日付が条件に含まれていたら除く。
            long longToday = today.Ticks;

            // -1 is returned when no earlier report of this type exists.
            long result = -1;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                // SQLite foreign key enforcement is a per-connection setting, so it is switched on
                // before the query runs on this connection.
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                // The strict "<" excludes a report on the given day itself. ORDER BY DESC with
                // LIMIT 1 keeps only the closest earlier report.
                string query = @"select ID from NIPPO_DATA where NIPPODATE < ? AND NIPPO_TYPE=? ORDER BY NIPPODATE DESC LIMIT 1;";

                command.CommandText = query;

                // The SQL uses unnamed "?" placeholders, so values bind in the order the
                // parameters are added: the date first, then the type. The names given here are
                // only used to look the parameters up.
                command.Parameters.Add(new SQLiteParameter("NIPPODATE", DbType.Int64));
                command.Parameters["NIPPODATE"].Value = longToday;
                command.Parameters.Add(new SQLiteParameter("NIPPO_TYPE", DbType.String));
                command.Parameters["NIPPO_TYPE"].Value = type;
                command.Prepare();

                // ExecuteScalar returns null when no row matches, so the cast yields an empty
                // long? and result stays -1.
                var newId = command.ExecuteScalar() as long?;
                if (newId.HasValue)
                {
                    result = newId.Value;
                }
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// 日報・作業データを全て読み込む
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public List<DBNippoData> LoadNippoData(DateTime date, string type)
        {

            List<DBNippoData> result = new List<DBNippoData>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                // The match is exact on Ticks, so only rows whose stored NippoDate equals
                // date.Ticks to the tick are returned. When nothing matches, the empty list
                // created above is returned.
                var query = table.Where(row => (row.NippoDate == date.Ticks) & (row.NippoType == type));
                if (query.Any())
                {
                    result = query.ToList();
                }
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns null when no row has this ID. SingleOrDefault throws if more than one row shares
        /// the ID.
        /// </summary>
        public DBNippoData LoadNippoData(long nippoId)
        {

            DBNippoData result = null;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                var query = table.Where(row => row.ID == nippoId);
                if (query.Any())
                {
                    result = query.SingleOrDefault();
                }
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// The stored row is loaded by ID and its fields are copied from the argument through
        /// SetValue. SubmitChanges then writes the change back. If no row has this ID, nothing is
        /// changed.
        /// </summary>
        public bool UpdateNippoData(DBNippoData dbNippoData)
        {
            long id = dbNippoData.ID;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                var query = table.Where(row => row.ID == id);
                if (query.Any())
                {
                    var data = query.SingleOrDefault();
                    data.SetValue(dbNippoData);
                }
                dc.SubmitChanges();
                command.Close();
            }

            return true;
        }

        /// <summary>
        /// The next ID is one more than the largest existing ID, or 1 for an empty table. For
        /// example, existing IDs 1, 2 and 5 give 6. Gaps left by deletions are not reused.
        /// </summary>
        public long GetNewNippoId()
        {

            DataContext dc = new DataContext(Connection);

            long result = 0;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                //次のIDを加算
                var idSequence = dc.GetTable<DBNippoData>().Select(row => row.ID);

                // Max() on an empty sequence throws, so the empty case is handled separately.
                if (idSequence.Count() == 0)
                {
                    result = 1;
                }
                else
                {
                    result = idSequence.Max() + 1;
                }
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// Sets nippoData.ID to a new key, inserts the row, and returns that key. The caller's
        /// object is modified in place.
        /// </summary>
        public long MakeNippoData(DBNippoData nippoData)
        {

            DataContext dc = new DataContext(Connection);

            //keyを登録する
            nippoData.ID = GetNewNippoId();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                dc.GetTable<DBNippoData>().InsertOnSubmit(nippoData);
                dc.SubmitChanges();

                command.Close();
            }

            return nippoData.ID;
        }

        /// <summary>
        /// Returns true when a row with this ID exists.
        /// </summary>
        public bool ExistNippoData(long nippoId)
        {
            bool result = false;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                result = table.Where(row => row.ID == nippoId).Any();
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// Both bounds are inclusive on Ticks. The IDs come back in ascending report date order.
        /// When nothing matches, the result is an empty list.
        /// </summary>
        public List<long> FindNippoData(DateTime dateFrom, DateTime dateTill, string type)
        {
            long tickFrom = dateFrom.Ticks;
            long tickTill = dateTill.Ticks;

            List<long> result = new List<long>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBNippoData> table = dc.GetTable<DBNippoData>();

                IQueryable<long> idSequence = null;
                idSequence = table
                    .Where(row => row.NippoDate >= tickFrom && row.NippoDate <= tickTill && row.NippoType==type)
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
        /// Covers the whole month from day 1 to its last day. For example, month 2 of a leap year
        /// gives DaysInMonth 29. The upper bound is midnight at the start of the last day, so only
        /// a NippoDate exactly at that midnight is included for that day.
        /// </summary>
        public List<long> FindNippoData(int year, int month, string type)
        {

            DateTime from = new DateTime(year, month, 1);
            DateTime till = new DateTime(year, month, DateTime.DaysInMonth(year, month));

            return FindNippoData(from, till, type);
        }

        public bool DeleteNippoData(long nippoId)
        {
            bool result = false;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                // The delete runs with foreign key enforcement on, so any foreign key actions
                // defined on tables that reference NIPPO_DATA apply.
                string query = @"delete from NIPPO_DATA where ID=?";
                command.CommandText = query;
                command.Parameters.Add("ID", DbType.Int64);
                command.Parameters[0].Value = nippoId;
                command.Prepare();
                command.ExecuteNonQuery();
                command.Close();
            }

            return result;
        }

        /// <summary>
        /// 時間日報取得
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public List<DBNippoTimeView> LoadNippoTimeData(DateTime date, string type)
        {

            List<DBNippoTimeView> result = new List<DBNippoTimeView>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                DataContext dc = new DataContext(Connection);
                Table<DBNippoTimeView> table = dc.GetTable<DBNippoTimeView>();

                // Unlike the other time-view lookups, the rows returned here keep null TimeBase
                // and TimeOver values as they are.
                var query = table.Where(row => (row.NippoDate == date.Ticks) & row.NippoType == type);
                if (query.Any())
                {
                    result = query.ToList();
                }
                command.Close();
            }

            return result;
        }

        public DBNippoTimeView LoadNippoTimeData(long nippoId)
        {

            DBNippoTimeView result = null;

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {
                DataContext dc = new DataContext(Connection);
                Table<DBNippoTimeView> table = dc.GetTable<DBNippoTimeView>();

                var query = table.Where(row => row.ID == nippoId);
                if (query.Any())
                {
                    result = query.SingleOrDefault();

                    // Null totals from the view are replaced with 0, so callers can use TimeBase
                    // and TimeOver without checking for null.
                    if (!result.TimeBase.HasValue)
                        result.TimeBase = 0;
                    if (!result.TimeOver.HasValue)
                        result.TimeOver = 0;
                }
                command.Close();
            }

            return result;
        }
        /// <summary>
        /// Uses the same month bounds as FindNippoData(year, month, type): day 1 through the last
        /// day at midnight.
        /// </summary>
        public List<DBNippoTimeView> FindNippoTimeData(int year, int month, string type)
        {

            DateTime from = new DateTime(year, month, 1);
            DateTime till = new DateTime(year, month, DateTime.DaysInMonth(year, month));

            return FindNippoTimeData(from, till, type);
        }

        public List<DBNippoTimeView> FindNippoTimeData(DateTime dateFrom, DateTime dateTill, string type)
        {
            long tickFrom = dateFrom.Ticks;
            long tickTill = dateTill.Ticks;

            List<DBNippoTimeView> result = new List<DBNippoTimeView>();

            using (var command = new SQLiteCommand(Connection.OpenAndReturn()))
            {

                DataContext dc = new DataContext(Connection);
                Table<DBNippoTimeView> table = dc.GetTable<DBNippoTimeView>();

                IQueryable<DBNippoTimeView> query = null;
                // Bounds are inclusive. Rows are ordered by report date, and null TimeBase and
                // TimeOver values are set to 0 below.
                query = table
                    .Where(row => row.NippoDate >= tickFrom && row.NippoDate <= tickTill && row.NippoType==type)
                    .OrderBy(row => row.NippoDate);

                if (query.Any())
                {
                    result = query.ToList();
                    foreach (var item in result)
                    {
                        if (!item.TimeBase.HasValue)
                            item.TimeBase = 0;
                        if (!item.TimeOver.HasValue)
                            item.TimeOver = 0;
                    }
                }
                command.Close();
            }

            return result;
        }

    }
}
