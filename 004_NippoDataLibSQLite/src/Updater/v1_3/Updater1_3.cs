/*
 * Registers the update step that reports version 1.3 and accepts databases from 1.1 upward. Unlike
 * the 1.1 step, its create step builds a schema through CreateQuery, and its update step runs
 * Updater1_3Query to add the send-flag column.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Utils;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Queries;
using System.ComponentModel.Composition;
using System.Data.Linq;

namespace NippoDataLib.SQLite.Updater.v1_3
{
    [Export("Nippo", typeof(IDBConstructor))]
    [ExportMetadata("Version", 130)]
    public class Updater1_3
        : UpdaterBase
    {

        public override DBVersion ConstructorDBVersion
        {
            get { return new DBVersion(1, 3); }
        }

        public override DBVersion SupportedMinVersion
        {
            get { return new DBVersion(1, 1); }
        }

        /// <summary>
        /// テストケース用の新規作成処理
        /// </summary>
        protected override void OnCreate()
        {
            // Uses the same DBConnector as the update path, so a test database is built on the
            // connection the updater was given.
            var q = new CreateQuery(DBConnector);
            q.Create();
        }

        /// <summary>
        /// データベースを更新する
        /// </summary>
        /// <param name="handler"></param>
        protected override void OnUpdate(UpdateMessageHandler handler)
        {
            var query = new Updater1_3Query(DBConnector);
            query.Update();
        }


    }

}
