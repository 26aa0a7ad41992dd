/*
 * Backs a toolbar. SelectedItem holds a string key that starts as "dateselect", and
 * OnSelectedItemChanged fires only when that key actually changes. The previous-day and next-day
 * commands move the DateSelectModel's date by one day and then raise OnCommand with "prevDay" or
 * "nextDay". The date is moved before the event fires, so handlers see the new date.
 */
using NippoDataLib.SQLite.Models;
using NippoDataLib.SQLite.Core.ViewModels;
using NippoDataLib.SQLite.Core.Models;
using Prism.Commands;
using System;
using System.ComponentModel.Composition;

namespace NippoDataLib.SQLite.ViewModels
{

    [Export]
    public class ToolBarControlViewModel
        : ComponentViewModelBase
        , IToolBarControlViewModel
    {
        string _selectedItem = "dateselect";

        public event EventHandler OnSelectedItemChanged;
        public event CommandHandler OnCommand;

        public ToolBarControlViewModel()
        { }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                var prev = _selectedItem;
                SetProperty(ref _selectedItem, value);

                // The comparison uses the value read before SetProperty, so assigning the same
                // string again raises nothing.
                if (prev != value)
                {
                    OnSelectedItemChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        DateSelectModel _dateSelectModel;
        public DateSelectModel DateSelectModel
        {
            get { return _dateSelectModel; }
            set
            {
                SetProperty(ref _dateSelectModel, value);
            }
        }

        DelegateCommand _prevDayCommand;
        public DelegateCommand PrevDayCommand
        {
            get
            {
                return _prevDayCommand ?? (_prevDayCommand = new DelegateCommand(ExecutePrevDayCommand));
            }
        }

        void ExecutePrevDayCommand()
        {
            // DateSelectModel has no default and must be assigned before either day command runs,
            // or the command throws.
            DateSelectModel.SelectedDate = DateSelectModel.SelectedDate.AddDays(-1);
            OnCommand?.Invoke("prevDay");
        }

        DelegateCommand _nextDayCommand;
        public DelegateCommand NextDayCommand
        {
            get
            {
                return _nextDayCommand ?? (_nextDayCommand = new DelegateCommand(ExecuteNextDayCommand));
            }
        }

        void ExecuteNextDayCommand()
        {
            // The date moves forward one day here; AddDays throws past DateTime.MaxValue.
            DateSelectModel.SelectedDate = DateSelectModel.SelectedDate.AddDays(1);
            OnCommand?.Invoke("nextDay");
        }
    }
}
