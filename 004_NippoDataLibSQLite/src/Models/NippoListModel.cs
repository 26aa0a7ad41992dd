/*
 * Builds the list of nippo rows shown for a month or a single day. Mode and NippoType choose which
 * query Update runs, and Update then replaces NippoItems with new rows whose overview is shortened
 * and whose times are turned into hour text. UpdateItem refreshes one row already in the list
 * after its record changes. The NonShared policy gives each import its own instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Queries;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace NippoDataLib.SQLite.Models
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class NippoListModel : BindableBase
    {
        /// <summary>
        /// Picks the query in Update; as a plain field it raises no change notification and
        /// defaults to Month.
        /// </summary>
        public NippoListMode Mode;

        public enum NippoListMode
        {
            Month,
            Day,
        }

        private string _nippoType;
        private string _dataTitle;

        /// <summary>
        /// Must be imported before Update or UpdateItem, which build their queries from it.
        /// </summary>
        [Import("ApplicationDBConnector", typeof(DBConnector))]
        public IDBConnector DBConnector { get; set; }

        public NippoListModel()
        {
        }

        public string NippoType
        {
            get { return _nippoType; }
            set { SetProperty(ref _nippoType, value); }
        }

        public string DataTitle
        {
            get { return _dataTitle; }
            set { SetProperty(ref _dataTitle, value); }
        }

        private ObservableCollection<NippoListItemModel> _nippoItems = new ObservableCollection<NippoListItemModel>();

        /// <summary>
        /// リスト内容（アイテム
        /// </summary>
        public ObservableCollection<NippoListItemModel> NippoItems
        {
            get { return _nippoItems; }
            set { SetProperty(ref _nippoItems, value); }
        }

        /// <summary>
        /// Month mode asks FindNippoTimeData for displayDate's year and month, Day mode asks
        /// LoadNippoTimeData for that date, both filtered by NippoType.
        /// </summary>
        public void Update(DateTime displayDate)
        {
            var ndQ = new NippoDataQuery(DBConnector);

            List<DBNippoTimeView> nippoTimeDatas = null;

            switch (Mode)
            {
                case NippoListMode.Month:
                    nippoTimeDatas = ndQ.FindNippoTimeData(displayDate.Year, displayDate.Month, NippoType);
                    break;

                case NippoListMode.Day:
                    nippoTimeDatas = ndQ.LoadNippoTimeData(displayDate, NippoType);
                    break;
            }

            // A new collection is assigned before filling, so bindings get one NippoItems change
            // and then one Add per row.
            NippoItems = new ObservableCollection<NippoListItemModel>();

            foreach (var nippoItem in nippoTimeDatas)
            {
                var overView = nippoItem.Overview == null ? "" : nippoItem.Overview;

                // Overviews longer than 75 characters keep the first 75 plus "...", so an
                // 80-character text becomes 78 characters.
                if (overView.Length > 75)
                {
                    overView = overView.Substring(0, 75) + "...";
                }

                int? timeBase = nippoItem.TimeBase == null ? 0 : nippoItem.TimeBase;
                int? timeOver = nippoItem.TimeOver == null ? 0 : nippoItem.TimeOver;

                // NippoDate is a tick count, so AddTicks on the zero DateTime rebuilds the date;
                // times are divided by 100, so TimeBase 450 and TimeOver 30 show as "4.50H
                // (0.30H)", and missing times show as 0.00H.
                NippoItems.Add(new NippoListItemModel()
                {
                    ID = nippoItem.ID,
                    Date = new DateTime().AddTicks(nippoItem.NippoDate),
                    WorkOverview = overView,
                    WorkTime = ((decimal)timeBase / new decimal(100)).ToString("0.00") + "H (" + ((decimal)timeOver / new decimal(100)).ToString("0.00") + "H)",
                });
            }
        }

        public void UpdateItem(long nippoId)
        {
            var item = NippoItems.Where(data => data.ID == nippoId).FirstOrDefault();

            if (item == null)
                return;

            var ndQ = new NippoDataQuery(DBConnector);

            // Only a row already in the list is refreshed; the overview is shortened as in
            // Update.
            var baseItem = ndQ.LoadNippoTimeData(nippoId);
            // A null overview becomes empty so the length check below cannot fail on null.
            var overView = baseItem.Overview ?? "";

            item.Date = new DateTime().AddTicks(baseItem.NippoDate);
            item.WorkOverview = overView.Length > 75 ? overView.Substring(0, 75) + "..." : overView;
            // Null times count as zero, as in Update.
            item.WorkTime = ((decimal)(baseItem.TimeBase ?? 0) / new decimal(100)).ToString("0.00") + "H (" + ((decimal)(baseItem.TimeOver ?? 0) / new decimal(100)).ToString("0.00") + "H)";
        }
    }
}
