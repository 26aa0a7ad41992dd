/*
 * Reads and writes memo rows through a LINQ to SQL DataContext built on the base class connection.
 * Every method opens that connection with OpenAndReturn, runs its query and closes it again before
 * returning. New memo IDs and page numbers are worked out in code as the current maximum plus one,
 * not by the database, and AddMemoData takes its ID from GetNewMemoId. Page numbers count
 * separately for each nippo ID.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;

namespace NippoDataLib.SQLite.Queries
{
    /// <summary>
    /// メモデータクエリクラス
    /// </summary>
    public class MemoDataQuery
    : DBQueryBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connector"></param>
        public MemoDataQuery(IDBConnector connector) : base(connector)
        {
        }

        /// <summary>
        /// メモデータ更新
        /// </summary>
        /// <param name="dbMemoData"></param>
        /// <returns></returns>
        public bool UpdateMemoData(DBMemoData dbMemoData)
        {
            var memoId = dbMemoData.ID;
            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                var context = new DataContext(this.Connection);
                // The query is deferred, so Any and SingleOrDefault each run it against the open
                // connection.
                var rows = context.GetTable<DBMemoData>().Where(row => row.ID == memoId);
                if (rows.Any())
                {
                    // SetValue works on the row the context tracks, so SubmitChanges writes
                    // whatever it changed. If no row has the ID, nothing is written and the method
                    // still returns true.
                    rows.SingleOrDefault().SetValue(dbMemoData);
                }

                context.SubmitChanges();
                this.Connection.Close();
            }

            return true;
        }

        /// <summary>
        /// 次に割り当てるメモIDを取得
        /// </summary>
        /// <returns></returns>
        public long GetNewMemoId()
        {
            var context = new DataContext(this.Connection);

            long newId = 0;
            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                var ids = context.GetTable<DBMemoData>().Select(row => row.ID);
                // An empty table gives 1. Otherwise gaps are not reused: IDs 1, 2 and 5 give 6.
                if (ids.Count() == 0)
                {
                    newId = 1;
                }
                else
                {
                    newId = ids.Max() + 1;
                }
                
                this.Connection.Close();
            }

            return newId;
        }

        /// <summary>
        /// 次に割り当てるページNoを取得
        /// </summary>
        /// <param name="nippoId"></param>
        /// <returns></returns>
        public long GetNewPageNo(long nippoId)
        {
            var context = new DataContext(this.Connection);

            long newPageNo = 0;

            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                var pages = context.GetTable<DBMemoData>()
                    .Where(row => row.NippoID == nippoId).OrderByDescending(row => row.Page).Select(row => row.Page);

                // Only this nippo's pages count. Pages 1 and 3 give 4, and a nippo with no memos
                // starts at 1. The descending order does not change Max.
                if (pages.Count() == 0)
                {
                    newPageNo = 1;
                }
                else
                {
                    newPageNo = pages.Max() + 1;
                }
                

                this.Connection.Close();
            }

            return newPageNo;
        }

        /// <summary>
        /// メモデータ追加
        /// </summary>
        /// <param name="nippoId"></param>
        /// <param name="page"></param>
        /// <param name="memoData"></param>
        /// <returns>作成されたID</returns>
        public long AddMemoData(long nippoId, int page, string memoData)
        {
            var context = new DataContext(this.Connection);
            // GetNewMemoId opens and closes the connection itself, so it runs here before the
            // connection below is opened.
            var insertTarget = new DBMemoData()
            {
                ID = this.GetNewMemoId(),
                NippoID = nippoId,
                Page = page,
                Content = memoData
            };

            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                // 外部キー制約のデフォルト値を設定
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                // データベースに発行したSQLを反映させる
                context.GetTable<DBMemoData>().InsertOnSubmit(insertTarget);
                context.SubmitChanges();

                this.Connection.Close();
            }

            // The ID was fixed before the insert, so it is returned from the object, not read back
            // from the database.
            return insertTarget.ID;
        }

        /// <summary>
        /// MemoDataテーブルから日報IDのデータを検索
        /// </summary>
        /// <param name="nippoId"></param>
        /// <returns></returns>
        public List<DBMemoData> SelectMemoData(long nippoId)
        {
            var ret = new List<DBMemoData>();

            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                DataContext ctx = new DataContext(this.Connection);
                Table<DBMemoData> dbMemoDataTable = ctx.GetTable<DBMemoData>();
                // Rows come back in ascending page order. A nippo with no memos yields an empty
                // list, not null.
                foreach (var row in dbMemoDataTable.Where(row => row.NippoID == nippoId).OrderBy(row => row.Page))
                {
                    ret.Add(row);
                }

                this.Connection.Close();
            }

            return ret;
        }
    }
}
