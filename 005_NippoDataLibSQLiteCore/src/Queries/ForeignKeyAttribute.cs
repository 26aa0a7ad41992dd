using System;

namespace NippoDataLib.SQLite.Core.Queries
{
    /// <summary>
    /// A column's reference, read by CoreCreateQuery: DestColumn such as "NIPPO_DATA (ID)",
    /// OnDelete such as "CASCADE" or "SET NULL".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public string DestColumn { get; set; }
        public string OnDelete { get; set; }
    }
}
