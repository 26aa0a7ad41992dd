using System.Data.Linq.Mapping;
using Prism.Mvvm;

namespace NippoDataLib.SQLite.Core.Models
{
    /// <summary>
    /// Base of the mapped row classes; rows raise PropertyChanged when a property is set.
    /// </summary>
    public abstract class DBModelBase : BindableBase
    {
        /// <summary>
        /// Copies every mapped column's value of this row's class from another row, so that a
        /// loaded row takes the edited values before SubmitChanges.
        /// </summary>
        public void SetValue(DBModelBase other)
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.IsDefined(typeof(ColumnAttribute), true))
                {
                    property.SetValue(this, property.GetValue(other));
                }
            }
        }
    }
}
