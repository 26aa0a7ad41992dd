/*
 * Maps one memo page of a report to a MEMO_DATA row through LINQ to SQL attributes; each row
 * points at its report by NippoID and is numbered by Page, and every setter goes through
 * SetProperty, which raises PropertyChanged only when the value changes.
 */
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Queries;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.DBModels
{
    /// <summary>
    /// メモデータ (MEMO_DATA): the memo pages of a report.
    /// </summary>
    [Table(Name = "MEMO_DATA")]
    public class DBMemoData
        : DBModelBase
    {
        private long _id;
        private long _nippoId;
        private int _page;
        /// <summary>
        /// Starts empty rather than null, so a new row already fits CONTENT's CanBeNull = false.
        /// </summary>
        private string _content = "";

        [Column(Name = "ID", IsPrimaryKey = true, DbType = "BIGINT")]
        public long ID { get { return _id; } set { SetProperty(ref _id, value); } }

        [Column(Name = "NIPPO_ID", CanBeNull = false, DbType = "BIGINT")]
        [ForeignKey(DestColumn = "NIPPO_DATA (ID)", OnDelete = "CASCADE")]
        public long NippoID { get { return _nippoId; } set { SetProperty(ref _nippoId, value); } }

        [Column(Name = "PAGE", CanBeNull = false, DbType = "INT")]
        public int Page { get { return _page; } set { SetProperty(ref _page, value); } }

        [Column(Name = "CONTENT", CanBeNull = false, DbType = "NVARCHAR")]
        public string Content { get { return _content; } set { SetProperty(ref _content, value); } }
    }
}
