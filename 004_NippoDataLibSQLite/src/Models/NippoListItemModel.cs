/*
 * Holds one row of the nippo list filled by NippoListModel; each setter goes through SetProperty,
 * so bound views are notified only when a value actually changes.
 */
using System;
using System.ComponentModel.Composition;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Queries;
using Prism.Mvvm;

namespace NippoDataLib.SQLite.Models
{
    public class NippoListItemModel : BindableBase
    {
        private long _id;
        private DateTime _date;
        private string _workTime;
        private string _workOverview;

        public NippoListItemModel()
        {
        }

        public long ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public DateTime Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        /// <summary>
        /// Preformatted text such as "4.50H (0.30H)", built by NippoListModel from the stored
        /// times.
        /// </summary>
        public string WorkTime
        {
            get { return _workTime; }
            set { SetProperty(ref _workTime, value); }
        }

        public string WorkOverview
        {
            get { return _workOverview; }
            set { SetProperty(ref _workOverview, value); }
        }
    }
}
