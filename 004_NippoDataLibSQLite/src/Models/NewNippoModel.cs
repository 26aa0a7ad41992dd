/*
 * Looks up stored report data for one report type through NippoDataQuery and passes the result to
 * a caller-supplied callback instead of returning it. Each lookup builds a new query object from
 * the injected DBConnector, so MEF composition must have set DBConnector before either method
 * runs. NippoType is a bindable property, and both lookups filter on its current value.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Queries;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace NippoDataLib.SQLite.Models
{
    [Export]
    public class NewNippoModel : BindableBase
    {

        /// <summary>
        /// MEF fills this from the export contract named ApplicationDBConnector; if the model is
        /// constructed without composition, it stays null.
        /// </summary>
        [Import("ApplicationDBConnector", typeof(DBConnector))]
        public IDBConnector DBConnector { get; set; }

        private string _nippoType;

        public NewNippoModel()
        {
        }

        public string NippoType
        {
            get { return _nippoType; }
            // Prism's SetProperty stores the value and raises PropertyChanged only when the new
            // value differs from the old one.
            set { SetProperty(ref _nippoType, value); }
        }

        /// <summary>
        /// 最後に登録した情報を取得する
        /// </summary>
        public void FindLastNippoData(DateTime today, LastNippoDataHandler handler)
        {
            NippoDataQuery nippoDataQuery = new NippoDataQuery(DBConnector);

            var nippoId = nippoDataQuery.GetLastData(today, NippoType);

            // 過去データが無かったらnull
            DBNippoData lastData = null;
            // GetLastData signals that there is no earlier record with -1, so LoadNippoData is
            // skipped in that case.
            if (nippoId != -1)
            {
                lastData = nippoDataQuery.LoadNippoData(nippoId);
            }

            // コールバックで値を送る
            if (handler != null)
            {
                // The callback runs synchronously, before this method returns; with a null handler
                // the loaded data is simply dropped.
                handler(lastData);
            }
        }

        /// <summary>
        /// 該当日と業務内容をもった日報情報を抽出する
        /// </summary>
        /// <param name="selectedDate"></param>
        /// <param name="handler"></param>
        internal void FindNippoData(DateTime selectedDate, FindNippoHandler handler)
        {
            NippoDataQuery nippoDataQuery = new NippoDataQuery(DBConnector);

            // The list goes to the handler as the query returns it, with no extra check here.
            var nippoDataList = nippoDataQuery.LoadNippoTimeData(selectedDate, NippoType);
            
            if (handler != null)
            {
                handler(nippoDataList);
            }
        }
        public delegate void LastNippoDataHandler(DBNippoData lastData);
        public delegate void FindNippoHandler(List<DBNippoTimeView> nippoDataList);
    }
}
