/*
 * Backs a search panel. Bound properties hold a keyword and a date range, and the search command
 * turns them into one call on the imported NippoSearchModel. EnableFrom and EnableTill decide
 * whether each bound date is used or replaced by an open end. A second command only raises
 * OnSelectedSearchItemChanged, and subscribers read the current DBWorkView from SelectedItem
 * themselves.
 */
using NippoDataLib.SQLite.DBModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel.Composition;

namespace NippoDataLib.SQLite.ViewModels
{

    [Export]
    public class SearchControlViewModel
        : BindableBase
    {
        /// <summary>
        /// Filled in by MEF composition. On an instance created without composition it stays null,
        /// and running the search command then throws.
        /// </summary>
        [Import]
        public Models.NippoSearchModel SearchModel { get; set; }

        string _keyword;
        /// <summary>
        /// The defaults give a one-month window ending at construction time, including the time of
        /// day. AddMonths clamps to the last valid day of the earlier month when that month is
        /// shorter.
        /// </summary>
        DateTime _startDate = DateTime.Now.AddMonths(-1);
        DateTime _endDate = DateTime.Now;
        bool _enableFrom = true;
        bool _enableTill = true;

        public event EventHandler OnSelectedSearchItemChanged;

        public SearchControlViewModel()
        {}

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty(ref _keyword, value);
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                SetProperty(ref _startDate, value);
            }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                SetProperty(ref _endDate, value);
            }
        }

        public bool EnableFrom
        {
            get { return _enableFrom; }
            set
            {
                SetProperty(ref _enableFrom, value);
            }
        }

        public bool EnableTill
        {
            get { return _enableTill; }
            set
            {
                SetProperty(ref _enableTill, value);
            }
        }

        DBWorkView _selectedItem;
        public DBWorkView SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new DelegateCommand(ExecuteSearchCommand));
            }
        }

        void ExecuteSearchCommand()
        {
            var from = StartDate;
            var till = EndDate;

            // A disabled bound is widened to DateTime.MinValue or DateTime.MaxValue, so the search
            // sees an open-ended range while StartDate and EndDate keep the values the user
            // entered.
            if (!EnableFrom)
            {
                from = DateTime.MinValue;
            }

            if (!EnableTill)
            {
                till = DateTime.MaxValue;
            }

            // Keyword is null until something sets it, and it is passed on unchanged.
            SearchModel.Search(Keyword, from, till);
        }

        DelegateCommand _searchItemSelectionChangedCommand;
        public DelegateCommand SearchItemSelectionChangedCommand
        {
            get
            {
                return _searchItemSelectionChangedCommand ?? (_searchItemSelectionChangedCommand = new DelegateCommand(ExecuteSearchItemSelectionChangedCommand));
            }
        }

        void ExecuteSearchItemSelectionChangedCommand()
        {
            // The event carries no item, so subscribers have to read SelectedItem.
            OnSelectedSearchItemChanged?.Invoke(this, new EventArgs());
        }
    }
}
