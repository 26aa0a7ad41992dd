using System;
using Prism.Mvvm;

namespace NippoDataLib.SQLite.Core.Models
{
    /// <summary>
    /// The date chosen on a toolbar.
    /// </summary>
    public class DateSelectModel : BindableBase
    {
        private DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }
    }
}
