/*
 * Registers an update step that reports database version 1.1 as the version it builds and 1.0 as
 * the lowest version it accepts. Its update step hands the whole schema change to Updater1_1Query,
 * and its create step does nothing.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Utils;
using NippoDataLib.SQLite.DBModels;
using System.ComponentModel.Composition;
using System.Data.Linq;

namespace NippoDataLib.SQLite.Updater.v1_1
{
    /// <summary>
    /// Exported as an IDBConstructor under the contract name "Nippo", with Version metadata
    /// attached for whatever imports that contract.
    /// </summary>
    [Export("Nippo", typeof(IDBConstructor))]
    [ExportMetadata("Version", 110)]
    public class Updater1_1
        : UpdaterBase
    {

        public override DBVersion ConstructorDBVersion
        {
            get { return new DBVersion(1, 1); }
        }

        public override DBVersion SupportedMinVersion
        {
            get { return new DBVersion(1, 0); }
        }

        /// <summary>
        /// テストケース用の新規作成処理
        /// </summary>
        protected override void OnCreate()
        {}

        /// <summary>
        /// データベースを更新する
        /// </summary>
        /// <param name="handler"></param>
        protected override void OnUpdate(UpdateMessageHandler handler)
        {
            // The query is bound to this updater's DBConnector and runs every column addition and
            // the view rebuild in a single call.
            var query = new Updater1_1Query(DBConnector);
            query.Update();
        }


    }

}
