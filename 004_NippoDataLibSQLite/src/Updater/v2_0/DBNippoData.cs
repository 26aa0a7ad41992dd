/*
 * Maps the NIPPO_DATA table for LINQ to SQL in its 2.0 shape: one row per daily report, keyed by a
 * 64-bit ID. The report date is a BIGINT, which the 1.3 step compares against DateTime tick
 * counts. Every column except the key is declared non-null; text columns hold report content and
 * addressing, and INT columns hold rest minutes and flags. SEND_FLAG is the column the 1.3 step
 * adds with default 2.
 */
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Queries;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.Updater.v2_0
{
    /// <summary>
    /// Each property's Column attribute gives the column name, SQL type and nullability. Renaming a
    /// property therefore leaves the table untouched, but editing a Name value breaks the link to
    /// existing data. The properties only store values and apply no defaults or checks, so the
    /// non-null string columns have to be set by the caller before a row is written.
    /// </summary>
    [Table(Name = "NIPPO_DATA")]
    public class DBNippoData
        : DBModelBase
    {

        /// <summary>
        /// 主キー
        /// </summary>
        [Column(Name = "ID", IsPrimaryKey = true, DbType = "BIGINT")]
        public long ID { get; set; }

        /// <summary>
        /// 日報区分
        /// </summary>
        [Column(Name = "NIPPO_TYPE", CanBeNull = false, DbType = "NVARCHAR")]
        public string NippoType { get; set; }

        /// <summary>
        /// 日報ユーザ名
        /// </summary>
        [Column(Name = "USERNAME", CanBeNull = false, DbType = "NVARCHAR")]
        public string UserName { get; set; }

        /// <summary>
        /// 日報日付
        /// </summary>
        [Column(Name = "NIPPODATE", CanBeNull = false, DbType = "BIGINT")]
        public long NippoDate { get; set; }

        /// <summary>
        /// 午前の休憩時間(分)
        /// </summary>
        [Column(Name = "AM_REST", CanBeNull = false, DbType = "INT")]
        public int AmRest { get; set; }

        /// <summary>
        /// 午後の休憩時間(分)
        /// </summary>
        [Column(Name = "PM_REST", CanBeNull = false, DbType = "INT")]
        public int PmRest { get; set; }

        /// <summary>
        /// ヘッダ
        /// </summary>
        [Column(Name = "HEADER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Header { get; set; }

        /// <summary>
        /// フッタ
        /// </summary>
        [Column(Name = "FOOTER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Footer { get; set; }

        /// <summary>
        /// ネクストスケジュール
        /// </summary>
        [Column(Name = "NEXT_SCHEDULE", CanBeNull = false, DbType = "NVARCHAR")]
        public string NextSchedule { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [Column(Name = "OTHER", CanBeNull = false, DbType = "NVARCHAR")]
        public string Other { get; set; }

        /// <summary>
        /// 宛先メールアドレス
        /// </summary>
        [Column(Name = "TO_ADDR", CanBeNull = false, DbType = "NVARCHAR")]
        public string ToAddr { get; set; }

        /// <summary>
        /// CCメールアドレス
        /// </summary>
        [Column(Name = "CC_ADDR", CanBeNull = false, DbType = "NVARCHAR")]
        public string CCAddr { get; set; }

        /// <summary>
        /// 送信時の署名
        /// </summary>
        [Column(Name = "SIGNATURE", CanBeNull = false, DbType = "NVARCHAR")]
        public string Signature { get; set; }

        /// <summary>
        /// 休日フラグ
        /// </summary>
        [Column(Name = "HOLIDAY_FLAG", CanBeNull = false, DbType = "INT")]
        public int HolidayFlag { get; set; }

        /// <summary>
        /// 付箋簡易モードフラグ
        /// </summary>
        [Column(Name = "FUSEN_MODE_FLAG", CanBeNull = false, DbType = "INT")]
        public int FusenModeFlag { get; set; }

        /// <summary>
        /// 送信済みフラグ
        /// </summary>
        [Column(Name = "SEND_FLAG", CanBeNull = false, DbType = "INT")]
        public int SendFlag { get; set; }
    }
}
