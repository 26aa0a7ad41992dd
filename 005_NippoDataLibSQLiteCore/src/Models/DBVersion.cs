using System;

namespace NippoDataLib.SQLite.Core.Models
{
    /// <summary>
    /// A database or component version such as 1.3; versions compare by major, then minor.
    /// </summary>
    public class DBVersion : IComparable<DBVersion>
    {
        public DBVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; }
        public int Minor { get; }

        public int CompareTo(DBVersion other)
        {
            return Major != other.Major ? Major.CompareTo(other.Major) : Minor.CompareTo(other.Minor);
        }

        public override string ToString()
        {
            return Major + "." + Minor;
        }
    }
}
