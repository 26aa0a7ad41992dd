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

        [Column(Name = "TIME_BASE", CanBeNull = true, DbType = "INT")]
        public int? TimeBase { get; set; }

        [Column(Name = "TIME_OVER", CanBeNull = true, DbType = "INT")]
        public int? TimeOver { get; set; }

        public static string GetCreateQuery()
        {
            return "CREATE VIEW NIPPO_TIME_VIEW AS SELECT NIPPO_DATA.ID AS ID, NIPPO_DATA.NIPPODATE AS NIPPODATE, NIPPO_DATA.NIPPO_TYPE AS NIPPO_TYPE,"
                + " GROUP_CONCAT(NULLIF(WORKS.GYOMUNAME, ''), ', ') AS OVERVIEW,"
                + " SUM(CASE WHEN WORKS.OUTPUT_FLAG > 0 THEN WORKS.TIME_BASE END) AS TIME_BASE,"
                + " SUM(CASE WHEN WORKS.OUTPUT_FLAG > 0 THEN WORKS.TIME_OVER END) AS TIME_OVER"
                + " FROM NIPPO_DATA LEFT JOIN (SELECT * FROM WORK_DATA ORDER BY WORK_ORDER) AS WORKS ON WORKS.NIPPO_ID = NIPPO_DATA.ID"
                + " GROUP BY NIPPO_DATA.ID;";
        }
    }
}
