/*
 * Searches work records by keyword and date range and publishes the matches as a bindable
 * collection. MEF supplies the database connector, Search hands it to a WorkDataQuery, and the
 * returned collection replaces SearchResult so bound views receive a change notification.
 */
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Queries;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace NippoDataLib.SQLite.Models
{
    /// <summary>
    /// 日報検索モデル
    /// </summary>
    [Export]
    public class NippoSearchModel : BindableBase
    {
        #region Private

        /// <summary>
        /// 検索結果
        /// </summary>
        private ObservableCollection<DBWorkView> _searchResult;

        #endregion Private

        #region Public

        /// <summary>
        /// データーベースコネクタ
        /// </summary>
        [Import("ApplicationDBConnector", typeof(DBConnector))]
        public IDBConnector DBConnector { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NippoSearchModel()
        {
        }

        /// <summary>
        /// 検索を行う
        /// </summary>
        /// <param name="keyword">検索ワード</param>
        /// <param name="dateFrom">検索対象日付FROM</param>
        /// <param name="dateTill">検索対象日付TILL</param>
        public void Search(string keyword, DateTime dateFrom, DateTime dateTill)
        {
            // A new query object is built on every call around the imported connector, so
            // DBConnector must have been filled by MEF before Search runs.
            WorkDataQuery workDataQuery = new WorkDataQuery(DBConnector);
            // Going through the property setter rather than the field raises PropertyChanged for
            // SearchResult.
            SearchResult = workDataQuery.FindWorkData(keyword, dateFrom, dateTill);
        }

        /// <summary>
        /// 検索結果
        /// </summary>
        public ObservableCollection<DBWorkView> SearchResult
        {
            get { return this._searchResult; }
            // Prism's SetProperty compares with the default equality comparer, which is reference
            // equality for a collection, so only a different instance notifies.
            set { this.SetProperty(ref this._searchResult, value); }
        }

        #endregion Public
    }
}
