/*
 * Registers the update step that reports version 2.0 and accepts databases from 1.3. Its create
 * step builds a schema through CreateQuery, and its update step delegates to Updater2_0Query.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Utils;
using NippoDataLib.SQLite.Queries;
using System.ComponentModel.Composition;
using System.Data.Linq;

namespace NippoDataLib.SQLite.Updater.v2_0
{

    [Export("Nippo", typeof(IDBConstructor))]
    [ExportMetadata("Version", 200)]
    public class Updater2_0
        : UpdaterBase
    {

        public override DBVersion ConstructorDBVersion
        {
            get { return new DBVersion(2, 0); }
        }

        public override DBVersion SupportedMinVersion
        {
            get { return new DBVersion(1, 3); }
        }

        /// <summary>
        /// テストケース用の新規作成処理
        /// </summary>
        protected override void OnCreate()
        {
            var q = new CreateQuery(DBConnector);
            q.Create();
        }

        /// <summary>
        /// データベースを更新する
        /// </summary>
        /// <param name="handler"></param>
        protected override void OnUpdate(UpdateMessageHandler handler)
        {
            // Unlike the 1.1 and 1.3 steps, this step passes the handler on to the query.
            var query = new Updater2_0Query(DBConnector);
            query.Update(handler);
        }
    }
}
