/*
 * Keeps one nippo record, its list of work views and the first rest item in memory, and writes
 * edits straight to the database through the query classes. Open, Create or CreateByNippoData fill
 * the three properties. The NippoData and WorkData setters move the change handlers from the old
 * values to the new ones, so a property change on the record or on a listed item is saved at once,
 * and adding or removing list items inserts or deletes rows. Close sets all three to null, which
 * detaches the handlers. The list-editing and total helpers work on the currently loaded WorkData,
 * so a loading method must run first.
 */
using NippoDataLib.SQLite.DBModels;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Queries;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

namespace NippoDataLib.SQLite.Models
{
    /// <summary>
    /// Exported to MEF; DBConnector must be imported before any load, save or delete, because every
    /// query object here is built from it.
    /// </summary>
    [Export]
    public class NippoDataModel : BindableBase
    {
        [Import("ApplicationDBConnector", typeof(DBConnector))]
        public IDBConnector DBConnector { get; set; }

        private DBNippoData _nippoData;
        /// <summary>
        /// Unhooking before SetProperty and hooking after keeps one handler on the current record;
        /// each change notification from it then saves the whole record and is re-raised from this
        /// model.
        /// </summary>
        public DBNippoData NippoData
        {
            get { return _nippoData; }
            set
            {
                //イベントハンドラの解除(注意)
                if (_nippoData != null)
                    _nippoData.PropertyChanged -= _nippoData_PropertyChanged;

                SetProperty(ref _nippoData, value);

                //イベントハンドラの付与
                if (_nippoData != null)
                    _nippoData.PropertyChanged += _nippoData_PropertyChanged;
            }
        }

        private ObservableCollection<DBWorkView> _workData;
        /// <summary>
        /// Swaps the collection-level handler and the per-item handlers from the old collection to
        /// the new one; assigning null leaves nothing hooked.
        /// </summary>
        public ObservableCollection<DBWorkView> WorkData
        {
            get { return _workData; }
            set
            {
                //イベントハンドラの解除(注意)
                UnsetWorkDataHandler();

                SetProperty(ref _workData, value);

                //イベントハンドラの付与
                SetWorkDataHandler();
            }
        }

        /// <summary>
        /// First work view whose IsRestItem is non-zero, or null when there is none; the loading
        /// methods and the collection-change handler recompute it, while AddRestItem and
        /// RemoveRestData set it directly.
        /// </summary>
        private DBWorkView _restData;
        public DBWorkView RestData
        {
            get { return _restData; }
            set { SetProperty(ref _restData, value); }
        }

        /// <summary>
        /// Assigning null through the setters rather than the fields is what detaches the handlers,
        /// so later edits to the old objects no longer reach the database.
        /// </summary>
        public void Close()
        {
            NippoData = null;
            WorkData = null;
            RestData = null;
        }

        /// <summary>
        /// WorkData gets a collection already filled with the loaded views and is hooked only
        /// afterwards, so loading inserts nothing; RestData is then taken from the new list.
        /// </summary>
        public void Open(long nippoID)
        {
            NippoDataQuery ndQ = new NippoDataQuery(DBConnector);
            NippoData = ndQ.LoadNippoData(nippoID);

            WorkDataQuery wdQ = new WorkDataQuery(DBConnector);
            WorkData = new ObservableCollection<DBWorkView>(wdQ.LoadWorkViewFromNippoId(nippoID));
            RestData = WorkData.Where(data => data.IsRestItem != 0).FirstOrDefault();
        }

        #region イベント

        /// <summary>
        /// Must run before the field is replaced, so the old collection and its items stop writing
        /// to the database.
        /// </summary>
        private void UnsetWorkDataHandler()
        {
            if (_workData == null)
                return;

            _workData.CollectionChanged -= _workData_CollectionChanged;

            foreach (var item in _workData)
            {
                item.PropertyChanged -= WorkItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Hooks only the items present now; items added later are hooked in the Add branch of
        /// _workData_CollectionChanged.
        /// </summary>
        private void SetWorkDataHandler()
        {
            if (_workData == null)
                return;

            _workData.CollectionChanged += _workData_CollectionChanged;

            foreach (var item in _workData)
            {
                item.PropertyChanged += WorkItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Runs for each property change on the loaded record: the whole DBNippoData is written
        /// back with UpdateNippoData, then the same event args are raised on this model so bindings
        /// on it see the property name.
        /// </summary>
        private void _nippoData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var query = new NippoDataQuery(DBConnector);
            var itemNippoData = sender as DBNippoData;

            if (itemNippoData != null)
                query.UpdateNippoData(itemNippoData);

            OnPropertyChanged(e);
        }

        /// <summary>
        /// Writes the changed view back as a DBWorkData row via GetDBWorkData and UpdateWorkData,
        /// then re-raises the change on this model.
        /// </summary>
        private void WorkItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var workQuery = new WorkDataQuery(DBConnector);
            var view = sender as DBWorkView;

            if (view != null)
                workQuery.UpdateWorkData(view.GetDBWorkData());

            OnPropertyChanged(e);
        }

        /// <summary>
        /// Callback type for LoadWorkLink, which hands it the loaded view.
        /// </summary>
        public delegate void WorkLinkLoaded(DBWorkView loadedData);

        /// <summary>
        /// Raised after this model has handled a collection change, for every action, with the
        /// collection as sender.
        /// </summary>
        public event NotifyCollectionChangedEventHandler WorkDataCollectionChanged;

        /// <summary>
        /// Keeps the database in step with the list: added views are numbered, inserted and hooked,
        /// removed ones are unhooked and deleted, and other actions such as Move are only passed
        /// on.
        /// </summary>
        private void _workData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        var itemWorkData = item as DBWorkView;

                        if (itemWorkData != null)
                        {
                            // The collection already holds the new item when this runs, so the
                            // maximum includes it; with orders 1, 2, 3 and a new item at 0 the new
                            // order is 4.
                            var maxId = WorkData.Select(data => data.WorkOrder).Max();
                            itemWorkData.WorkOrder = maxId + 1;

                            // The handler is attached only after AddWork, so setting WorkOrder
                            // here and the ID inside AddWork does not reach
                            // WorkItem_PropertyChanged before the row exists.
                            AddWork(itemWorkData);

                            itemWorkData.PropertyChanged += WorkItem_PropertyChanged;
                            RestData = WorkData.Where(data => data.IsRestItem != 0).FirstOrDefault();
                        }
                    }
                    WorkDataCollectionChanged?.Invoke(sender, e);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        var itemWorkData = item as DBWorkView;
                        if (itemWorkData != null)
                        {
                            // Unhooked before deleting, so later changes to the removed view are
                            // no longer written.
                            itemWorkData.PropertyChanged -= WorkItem_PropertyChanged;
                            DeleteWork(itemWorkData);

                        }
                        RestData = WorkData.Where(data => data.IsRestItem != 0).FirstOrDefault();
                    }
                    WorkDataCollectionChanged?.Invoke(sender, e);
                    break;

                default:
                    WorkDataCollectionChanged?.Invoke(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Deletes the row by the view's ID; the view object itself is left unchanged.
        /// </summary>
        private void DeleteWork(DBWorkView itemWorkData)
        {
            var workQuery = new WorkDataQuery(DBConnector);
            workQuery.DeleteWorkData(itemWorkData.ID);
        }

        /// <summary>
        /// Inserts the row and stores the ID returned by MakeWorkData on the view, which later
        /// updates and deletes rely on.
        /// </summary>
        private void AddWork(DBWorkView itemWorkData)
        {
            var workQuery = new WorkDataQuery(DBConnector);
            var newID = workQuery.MakeWorkData(itemWorkData.GetDBWorkData());
            itemWorkData.ID = newID;
        }

        /// <summary>
        /// Deletes each work row directly through the query instead of removing items from
        /// WorkData, so the collection handler does not run; then deletes the record and closes.
        /// NippoData and WorkData must be loaded.
        /// </summary>
        public void DeleteNippoData()
        {
            var wq = new WorkDataQuery(DBConnector);
            foreach (var work in WorkData)
            {
                wq.DeleteWorkData(work.ID);
            }

            var nq = new NippoDataQuery(DBConnector);
            nq.DeleteNippoData(NippoData.ID);

            Close();
        }

        /// <summary>
        /// Uses the first record of type "Nippo" found for the date; when none is found, NippoData,
        /// WorkData and RestData all end up null.
        /// </summary>
        internal void Open(DateTime nippoDate)
        {
            var nippoDataQ = new NippoDataQuery(DBConnector);
            var nds = nippoDataQ.LoadNippoData(nippoDate, "Nippo");
            NippoData = nds != null && nds.Count() > 0 ? nds[0] : null;

            if (NippoData != null)
            {
                WorkDataQuery wq = new WorkDataQuery(DBConnector);
                WorkData = new ObservableCollection<DBWorkView>(wq.LoadWorkViewFromNippoId(NippoData.ID));
            }
            else
            {
                WorkData = null;
            }

            if (WorkData != null)
                RestData = WorkData.Where(data => data.IsRestItem != 0).FirstOrDefault();
            else
                RestData = null;
        }

        /// <summary>
        /// Reads the template record only when an ID is given; a null ID leads CreateByNippoData to
        /// build an empty record.
        /// </summary>
        public DBNippoData Create(DateTime selectedDate, long? referNippoId, string type)
        {
            var ndQ = new NippoDataQuery(DBConnector);

            DBNippoData referData = null;
            if (referNippoId != null)
                referData = ndQ.LoadNippoData((long)referNippoId);

            return CreateByNippoData(selectedDate, referData, type);
        }

        /// <summary>
        /// Inserts a new record for the date, copying user name, header, footer, addresses,
        /// schedule, signature and other text from referNippo or using empty strings. With a
        /// reference, each of its work views is copied through ReferenceAdd; without one, views
        /// stored under the new ID are loaded. The returned object is the one passed to
        /// MakeNippoData, not the reloaded NippoData.
        /// </summary>
        public DBNippoData CreateByNippoData(DateTime selectedDate, DBNippoData referNippo, string type)
        {
            var ndQ = new NippoDataQuery(DBConnector);

            DBNippoData newND = null;
            if (referNippo != null)
            {
                newND = new DBNippoData()
                {
                    NippoDate = selectedDate.Ticks,
                    UserName = referNippo.UserName,
                    Header = referNippo.Header,
                    Footer = referNippo.Footer,
                    CCAddr = referNippo.CCAddr,
                    BCCAddr = referNippo.BCCAddr,
                    NextSchedule = referNippo.NextSchedule,
                    NippoType = type,
                    Other = referNippo.Other,
                    Signature = referNippo.Signature,
                    ToAddr = referNippo.ToAddr
                };
            }
            else
            {
                newND = new DBNippoData()
                {
                    NippoDate = selectedDate.Ticks,
                    UserName = "",
                    Header = "",
                    Footer = "",
                    CCAddr = "",
                    BCCAddr = "",
                    NextSchedule = "",
                    NippoType = type,
                    Other = "",
                    Signature = "",
                    ToAddr = "",
                };
            }
            // NippoData is reloaded by the returned ID, so the handler hooks onto the stored
            // record rather than newND.
            var newND_ID = ndQ.MakeNippoData(newND);
            NippoData = ndQ.LoadNippoData(newND_ID);

            if (referNippo != null)
            {
                // An empty, already hooked collection is set first, so each ReferenceAdd below
                // goes through the Add branch of the collection handler and is numbered and
                // inserted under newND_ID.
                WorkData = new ObservableCollection<DBWorkView>();

                WorkDataQuery wq = new WorkDataQuery(DBConnector);
                foreach (var item in wq.LoadWorkViewFromNippoId(referNippo.ID))
                {
                    ReferenceAdd(newND_ID, item);
                }
            }
            else
            {
                WorkDataQuery wq = new WorkDataQuery(DBConnector);
                WorkData = new ObservableCollection<DBWorkView>(wq.LoadWorkViewFromNippoId(newND_ID));
            }

            RestData = WorkData.Where(data => data.IsRestItem != 0).FirstOrDefault();

            return newND;
        }

        /// <summary>
        /// Copies the descriptive fields of selectedItem into a new view under nippoID, with both
        /// times zeroed and WorkLink set to the source ID; adding it to WorkData inserts the row,
        /// sets its order and ID and recomputes RestData. WorkData must not be null.
        /// </summary>
        public DBWorkView ReferenceAdd(long nippoID, DBWorkView selectedItem)
        {
            var newWorkView = new DBWorkView()
            {
                NippoID = nippoID,
                ContentType = selectedItem.ContentType,
                GyomuDetail = selectedItem.GyomuDetail,
                GyomuName = selectedItem.GyomuName,
                IndentCount = selectedItem.IndentCount,
                OutputFlag = selectedItem.OutputFlag,
                TimeBase = 0,
                TimeOver = 0,
                WorkLink = selectedItem.ID,
                IsRestItem = selectedItem.IsRestItem
            };

            WorkData.Add(newWorkView);
            return newWorkView;
        }

        /// <summary>
        /// Loads one work view by ID and passes it to the handler; nothing is called when handler
        /// is null.
        /// </summary>
        public void LoadWorkLink(long workID, WorkLinkLoaded handler)
        {
            var wq = new WorkDataQuery(DBConnector);
            var workData = wq.LoadWorkViewFromWorkId(workID);

            handler?.Invoke(workData);
        }

        #endregion

        //--------------------------------------------------------------------------
        #region ワークデータ操作メソッド

        public void MoveItemUp(DBWorkView selectedData)
        {
            if (selectedData == null)
                return;

            var selectedIndex = WorkData.IndexOf(selectedData);

            if (selectedIndex == 0)
                return;

            // Move is only forwarded by the collection handler, so the stored order is kept by
            // swapping WorkOrder values below; change notifications from those assignments are
            // saved by WorkItem_PropertyChanged.
            WorkData.Move(selectedIndex, selectedIndex - 1);

            // After the move the selected item sits at selectedIndex - 1. Example: A (order 1), B
            // (order 2); moving B up gives [B, A] with B order 1 and A order 2.
            var tmp = WorkData[selectedIndex - 1].WorkOrder;
            WorkData[selectedIndex - 1].WorkOrder = WorkData[selectedIndex].WorkOrder;
            WorkData[selectedIndex].WorkOrder = tmp;
        }

        /// <summary>
        /// Mirrors MoveItemUp downwards; the last item stays put, and after the move the selected
        /// item is at selectedIndex + 1 and takes the order of the item now before it.
        /// </summary>
        public void MoveItemDown(DBWorkView selectedData)
        {
            if (selectedData == null)
                return;

            var selectedIndex = WorkData.IndexOf(selectedData);

            if (selectedIndex == WorkData.Count() - 1)
                return;

            WorkData.Move(selectedIndex, selectedIndex + 1);

            var tmp = WorkData[selectedIndex].WorkOrder;
            WorkData[selectedIndex].WorkOrder = WorkData[selectedIndex + 1].WorkOrder;
            WorkData[selectedIndex + 1].WorkOrder = tmp;
        }

        /// <summary>
        /// Matches are copied with ToList first, since removing items while enumerating the live
        /// Where sequence would invalidate the enumerator; each removal deletes its row through the
        /// collection handler.
        /// </summary>
        public void RemoveRestData()
        {
            foreach (var restItem in WorkData.Where(data => data.IsRestItem != 0).ToList())
            {
                WorkData.Remove(restItem);
            }
            RestData = null;
        }

        /// <summary>
        /// The Add numbers and inserts the item through the collection handler, which also
        /// recomputes RestData; RestData is then set to addData itself.
        /// </summary>
        public void AddRestItem(DBWorkView addData)
        {
            WorkData.Add(addData);
            RestData = addData;
        }

        /// <summary>
        /// Splits on '\n', prefixes each non-empty line with iIndent spaces and ends each line with
        /// '\n', except a last line when nothing has been written yet; iReturn more newlines
        /// follow. Example: "a\n\nb" with indent 2 and iReturn 1 gives "  a\n\n  b\n\n", and ""
        /// with iReturn 0 gives "".
        /// </summary>
        public string MakeOutStr(string str, int iIndent, int iReturn)
        {
            string[] spl = str.Split(new char[] { '\n' });

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < spl.Length; ++i)
            {
                if (spl[i] != "")
                {
                    //スペース挿入
                    for (int j = 0; j < iIndent; j++)
                    {
                        sb.Append(" ");
                    }
                }

                sb.Append(spl[i]);

                if (i + 1 < spl.Length || sb.Length > 0)
                {
                    sb.Append("\n");
                }
            }

            for (int i = 0; i < iReturn; i++)
            {
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shift_JIS stores ASCII characters in one byte and full-width Japanese characters in two,
        /// so "a" counts 1 and a single kana counts 2.
        /// </summary>
        public int GetSjisCount(string str)
        {
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(str);
        }

        /// <summary>
        /// Returns nCount spaces; zero or a negative count gives an empty string.
        /// </summary>
        public string GetSpaces(int nCount)
        {
            string sret = "";
            for (int i = 0; i < nCount; i++)
            {
                sret += " ";
            }
            return sret;
        }

        /// <summary>
        /// 対象アイテムの子要素を取得する
        /// </summary>
        /// <param name="workData"></param>
        /// <returns></returns>
        public List<DBWorkView> GetChildWorks(DBWorkView workData)
        {
            // Children are the items right after workData whose IndentCount is greater than its
            // own, up to the first item at the same or a lower indent. Example: indents [0, 1, 2,
            // 1, 0] for item 0 give items 1, 2 and 3. workData must be in WorkData.
            var currentIndex = WorkData.IndexOf(workData);
            List<DBWorkView> ret = new List<DBWorkView>();
            var indent = WorkData[currentIndex].IndentCount;

            for (int i = currentIndex + 1; i < WorkData.Count; i++)
            {
                if (WorkData[i].IndentCount <= indent)
                    break;

                ret.Add(WorkData[i]);
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored WorkLink when set, otherwise the result of GetLastData for the view's
        /// ID, date and GyomuName; a null view gives null.
        /// </summary>
        public long? GetWorkLinkID(DBWorkView workView)
        {
            if (workView == null)
                return null;

            if (workView.WorkLink != null)
                return workView.WorkLink;

            var workQuery = new WorkDataQuery(DBConnector);
            return workQuery.GetLastData(workView.ID, workView.NippoDate, workView.GyomuName);
        }

        /// <summary>
        /// 標準時間合計
        /// </summary>
        /// <returns></returns>
        public decimal GetTotalNormalTime()
        {
            // Only items with OutputFlag above zero count, and the sum is divided by 100, so
            // TimeBase values 150 and 75 give 2.25.
            var total = WorkData.Where(data => data.OutputFlag > 0).Select(data => data.TimeBase).Sum();
            return total / new decimal(100);
        }

        /// <summary>
        /// 残業時間合計
        /// </summary>
        /// <returns></returns>
        public decimal GetTotalOverTime()
        {
            // Same filter and scaling as GetTotalNormalTime, applied to TimeOver.
            var total = WorkData.Where(data => data.OutputFlag > 0).Select(data => data.TimeOver).Sum();
            return total/new decimal(100);
        }


        #endregion
    }
}
