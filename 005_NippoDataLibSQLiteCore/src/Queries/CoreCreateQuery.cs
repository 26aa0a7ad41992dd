/*
 * Builds a SQLite CREATE TABLE statement by reflection from LINQ to SQL mapping attributes. The
 * class's TableAttribute names the table, or the class name does when Name is null. Each property
 * with a ColumnAttribute becomes one column. A ForeignKeyAttribute adds a constraint only on a
 * property that also has a ColumnAttribute, because other properties are skipped before it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.Core.Queries
{
    public static class CoreCreateQuery
    {
        /// <summary>
        /// The CREATE TABLE statement of a mapped class: its table, each column with its type, key
        /// and nullability, and its foreign keys.
        /// </summary>
        public static string GetCreateQuery(Type type)
        {
            var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute));
            var columns = new List<string>();
            var foreignKeys = new List<string>();
            foreach (var property in type.GetProperties())
            {
                var column = (ColumnAttribute)Attribute.GetCustomAttribute(property, typeof(ColumnAttribute));
                if (column == null)
                {
                    continue;
                }
                var name = column.Name ?? property.Name;
                // A primary key gets no NOT NULL even when CanBeNull is false, and CanBeNull
                // defaults to true. For example, "ID" with DbType "INTEGER" and IsPrimaryKey gives
                // "ID INTEGER PRIMARY KEY".
                columns.Add(name + " " + column.DbType + (column.IsPrimaryKey ? " PRIMARY KEY" : column.CanBeNull ? "" : " NOT NULL"));

                var foreignKey = (ForeignKeyAttribute)Attribute.GetCustomAttribute(property, typeof(ForeignKeyAttribute));
                if (foreignKey != null)
                {
                    foreignKeys.Add("FOREIGN KEY (" + name + ") REFERENCES " + foreignKey.DestColumn
                        + (foreignKey.OnDelete == null ? "" : " ON DELETE " + foreignKey.OnDelete));
                }
            }
            // The foreign keys go after every column because SQLite requires table constraints to
            // follow the column definitions.
            columns.AddRange(foreignKeys);
            return "CREATE TABLE " + (table.Name ?? type.Name) + " (" + string.Join(", ", columns) + ");";
        }
    }
}
