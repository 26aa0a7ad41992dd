/*
 * Reads NIPPO_TIME_VIEW, one summary row per NIPPO_DATA row built from that report's WORK_DATA
 * rows; GetCreateQuery gives the view's SQL, and the auto-properties here raise no
 * PropertyChanged.
 */
using NippoDataLib.SQLite.Core.Models;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.DBModels
{
    /// <summary>
    /// 日報時間ビュー (NIPPO_TIME_VIEW): per report its works' names in order and the hours of
    /// its output works, null when it has none.
    /// </summary>
    [Table(Name = "NIPPO_TIME_VIEW")]
    public class DBNippoTimeView
        : DBModelBase
    {
        [Column(Name = "ID", IsPrimaryKey = true, DbType = "BIGINT")]
        public long ID { get; set; }

        [Column(Name = "NIPPODATE", CanBeNull = false, DbType = "BIGINT")]
        public long NippoDate { get; set; }

        [Column(Name = "NIPPO_TYPE", CanBeNull = false, DbType = "NVARCHAR")]
        public string NippoType { get; set; }

        [Column(Name = "OVERVIEW", CanBeNull = true, DbType = "NVARCHAR")]
        public string Overview { get; set; }

        /// <summary>
        /// Nullable because SQL SUM over no rows gives NULL, which happens when a report has no
        /// work with OUTPUT_FLAG &gt; 0.
        /// </summary>
        [Column(Name = "TIME_BASE", CanBeNull = true, DbType = "INT")]
        public int? TimeBase { get; set; }

        [Column(Name = "TIME_OVER", CanBeNull = true, DbType = "INT")]
        public int? TimeOver { get; set; }

        public static string GetCreateQuery()
        {
            // NULLIF turns empty names into NULL, which GROUP_CONCAT skips: names 'A', '', 'B' fed
            // in WORK_ORDER order give 'A, B'. The sums take only works with OUTPUT_FLAG > 0, so
            // works with TIME_BASE 60 (output) and 30 (not output) give TIME_BASE 60.
            return "CREATE VIEW NIPPO_TIME_VIEW AS SELECT ID, NIPPODATE, NIPPO_TYPE,"
                + " (SELECT GROUP_CONCAT(NULLIF(GYOMUNAME, ''), ', ') FROM (SELECT GYOMUNAME FROM WORK_DATA WHERE NIPPO_ID = NIPPO_DATA.ID ORDER BY WORK_ORDER)) AS OVERVIEW,"
                + " (SELECT SUM(TIME_BASE) FROM WORK_DATA WHERE NIPPO_ID = NIPPO_DATA.ID AND OUTPUT_FLAG > 0) AS TIME_BASE,"
                + " (SELECT SUM(TIME_OVER) FROM WORK_DATA WHERE NIPPO_ID = NIPPO_DATA.ID AND OUTPUT_FLAG > 0) AS TIME_OVER"
                + " FROM NIPPO_DATA;";
        }
    }
}
