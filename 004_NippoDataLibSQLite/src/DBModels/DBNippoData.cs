/*
 * Maps one daily report's NIPPO_DATA row for LINQ to SQL: its date, type, user, rest times, text
 * parts, mail addresses, signature and flags. Memo and work rows refer to it by ID, and
 * NIPPO_TIME_VIEW and WORK_VIEW read its columns. Each setter goes through SetProperty, which
 * raises PropertyChanged only when the new value differs from the stored one.
 */
using NippoDataLib.SQLite.Core.Models;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.DBModels
{
    /// <summary>
    /// 日報データ (NIPPO_DATA); each property raises PropertyChanged when set.
    /// </summary>
    [Table(Name = "NIPPO_DATA")]
    public class DBNippoData
        : DBModelBase
    {
        private long _id;
        /// <summary>
        /// Every text field starts empty rather than null, so a fresh row already meets the
        /// CanBeNull = false of its NVARCHAR column.
        /// </summary>
        private string _nippoType = "";
        private string _userName = "";
        private long _nippoDate;
        private int _amRest;
        private int _pmRest;
        private string _header = "";
        private string _footer = "";
        private string _nextSchedule = "";
        private string _other = "";
        private string _toAddr = "";
        private string _ccAddr = "";
        private string _bccAddr = "";
        private string _signature = "";
        private int _holidayFlag;
        private int _fusenModeFlag;
        private int _sendFlag;

        /// <summary>
        /// MEMO_DATA and WORK_DATA point at this key through their NIPPO_ID, each declared with ON
        /// DELETE CASCADE to NIPPO_DATA (ID).
        /// </summary>
        [Column(Name = "ID", IsPrimaryKey = true, DbType = "BIGINT")]
        public long ID { get { return _id; } set { SetProperty(ref _id, value); } }

        [Column(Name = "NIPPO_TYPE", CanBeNull = false, DbType = "NVARCHAR")]
        public string NippoType { get { return _nippoType; } set { SetProperty(ref _nippoType, value); } }

        [Column(Name = "USERNAME", CanBeNull = false, DbType = "NVARCHAR")]
        public string UserName { get { return _userName; } set { SetProperty(ref _userName, value); } }

        /// <summary>
        /// Stored as a BIGINT; NIPPO_TIME_VIEW and WORK_VIEW copy it into their rows under the same
        /// name NIPPODATE, so they depend on this column name.
        /// </summary>
        [Column(Name = "NIPPODATE", CanBeNull = false, DbType = "BIGINT")]
        public long NippoDate { get { return _nippoDate; } set { SetProperty(ref _nippoDate, value); } }

        [Column(Name = "AM_REST", CanBeNull = false, DbType = "INT")]
        public int AmRest { get { return _amRest; } set { SetProperty(ref _amRest, value); } }

        [Column(Name = "PM_REST", CanBeNull = false, DbType = "INT")]
        public int PmRest { get { return _pmRest; } set { SetProperty(ref _pmRest, value); } }

        [Column(Name = "HEADER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Header { get { return _header; } set { SetProperty(ref _header, value); } }

        [Column(Name = "FOOTER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Footer { get { return _footer; } set { SetProperty(ref _footer, value); } }

        [Column(Name = "NEXT_SCHEDULE", CanBeNull = false, DbType = "NVARCHAR")]
        public string NextSchedule { get { return _nextSchedule; } set { SetProperty(ref _nextSchedule, value); } }

        [Column(Name = "OTHER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Other { get { return _other; } set { SetProperty(ref _other, value); } }

        /// <summary>
        /// NippoChecker fails a report whose ToAddr is empty or null, adding its 宛先 message.
        /// </summary>
        [Column(Name = "TO_ADDR", CanBeNull = false, DbType = "NVARCHAR")]
        public string ToAddr { get { return _toAddr; } set { SetProperty(ref _toAddr, value); } }

        [Column(Name = "CC_ADDR", CanBeNull = false, DbType = "NVARCHAR")]
        public string CCAddr { get { return _ccAddr; } set { SetProperty(ref _ccAddr, value); } }

        [Column(Name = "BCC_ADDR", CanBeNull = false, DbType = "NVARCHAR")]
        public string BCCAddr { get { return _bccAddr; } set { SetProperty(ref _bccAddr, value); } }

        [Column(Name = "SIGNATURE", CanBeNull = false, DbType = "NVARCHAR")]
        public string Signature { get { return _signature; } set { SetProperty(ref _signature, value); } }

        /// <summary>
        /// Kept as an INT like the other flags here; WORK_VIEW carries it into each work row of the
        /// report.
        /// </summary>
        [Column(Name = "HOLIDAY_FLAG", CanBeNull = false, DbType = "INT")]
        public int HolidayFlag { get { return _holidayFlag; } set { SetProperty(ref _holidayFlag, value); } }

        [Column(Name = "FUSEN_MODE_FLAG", CanBeNull = false, DbType = "INT")]
        public int FusenModeFlag { get { return _fusenModeFlag; } set { SetProperty(ref _fusenModeFlag, value); } }

        [Column(Name = "SEND_FLAG", CanBeNull = false, DbType = "INT")]
        public int SendFlag { get { return _sendFlag; } set { SetProperty(ref _sendFlag, value); } }
    }
}
