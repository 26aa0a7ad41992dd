/*
 * Builds the SQLite schema. It opens one connection and turns on foreign key checks. It then runs
 * the generated CREATE statements for the nippo, work and memo tables and the work and nippo time
 * views, one after another on the same command, and closes the connection.
 */
using System.Data.Linq;
using System.Data.SQLite;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Queries;
using NippoDataLib.SQLite.DBModels;

namespace NippoDataLib.SQLite.Queries
{
    /// <summary>
    /// クエリ作成
    /// </summary>
    internal class CreateQuery : DBQueryBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connector"></param>
        public CreateQuery(IDBConnector connector) 
            : base(connector)
        {
        }

        /// <summary>
        /// テーブル・ビュー作成
        /// </summary>
        /// <returns></returns>
        public bool Create()
        {
            var context = new DataContext(this.Connection);

            using (var command = new SQLiteCommand(this.Connection.OpenAndReturn()))
            {
                // 外部キー制約のデフォルト値を設定
                command.CommandText = "PRAGMA foreign_keys = ON;";
                command.ExecuteNonQuery();

                // テーブル作成クエリ実行
                command.CommandText = CoreCreateQuery.GetCreateQuery(typeof(DBNippoData));
                command.ExecuteNonQuery();

                // テーブル作成クエリ実行
                command.CommandText = CoreCreateQuery.GetCreateQuery(typeof(DBWorkData));
                command.ExecuteNonQuery();

                // ビュー作成クエリ実行
                command.CommandText = DBModels.DBWorkView.GetCreateQuery(typeof(DBWorkView));
                command.ExecuteNonQuery();

                // ビュー作成クエリ実行
                command.CommandText = DBModels.DBNippoTimeView.GetCreateQuery();
                command.ExecuteNonQuery();

                // テーブル作成クエリ実行
                command.CommandText = CoreCreateQuery.GetCreateQuery(typeof(DBMemoData));
                command.ExecuteNonQuery();

                // データベースに発行したSQLを反映させる
                context.SubmitChanges();

                this.Connection.Close();
            }

            // A failing statement throws out of ExecuteNonQuery, so the result is true whenever
            // the method returns at all.
            return true;
        }
    }
}
