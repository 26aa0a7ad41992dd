/*
 * Maps WORK_DATA for LINQ to SQL in its 2.0 shape. Each row is one work entry that belongs to a
 * daily report through NIPPO_ID, is ordered by WORK_ORDER, and may point to another entry through
 * the nullable WORK_LINK. The ForeignKey attributes declare the delete rules: CASCADE from the
 * report, and SET NULL from the linked entry. INDENT_COUNT and the six MINDMAP_ columns are the
 * ones the 1.1 step adds with default 0. GetWorkName supplies a display label when GYOMUNAME is
 * empty.
 */
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Queries;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.Updater.v2_0
{
    /// <summary>
    /// ID, NIPPO_ID and WORK_LINK are declared as SQL INT but held as long, while DBNippoData maps
    /// its ID as BIGINT. SQLite stores all of them as integers of up to 64 bits, so the key types
    /// line up.
    /// </summary>
    [Table(Name = "WORK_DATA")]
    public class DBWorkData
        : DBModelBase
    {
        /// <summary>
        /// 主キー
        /// </summary>
        [Column(Name = "ID", IsPrimaryKey = true, DbType = "INT")]
        public long ID { get; set; }

        /// <summary>
        /// 日報ID
        /// </summary>
        [Column(Name = "NIPPO_ID", CanBeNull = false, DbType = "INT")]
        [ForeignKey(DestColumn = "NIPPO_DATA (ID)", OnDelete = "CASCADE")]
        public long NippoID { get; set; }

        /// <summary>
        /// 作業順序
        /// </summary>
        [Column(Name = "WORK_ORDER", CanBeNull = false, DbType = "INT")]
        public int WorkOrder { get; set; }

        /// <summary>
        /// 作業リンク先ID
        /// </summary>
        [Column(Name = "WORK_LINK", CanBeNull = true, DbType = "INT")]
        [ForeignKey(DestColumn = "WORK_DATA (ID)", OnDelete = "SET NULL")]
        public long? WorkLink { get; set; }

        /// <summary>
        /// コンテンツ区分
        /// なし = UNDEF
        /// 作業 = WORK
        /// プロジェクト = PROJECT
        /// トピック = TOPIC
        /// トラブル = PROBLEM
        /// </summary>
        [Column(Name = "CONTENT_TYPE", CanBeNull = false, DbType = "NVARCHAR")]
        public string ContentType { get; set; }

        /// <summary>
        /// 業務名
        /// </summary>
        [Column(Name = "GYOMUNAME", CanBeNull = false, DbType = "NVARCHAR")]
        public string GyomuName { get; set; }

        /// <summary>
        /// 出力フラグ
        /// </summary>
        [Column(Name = "OUTPUT_FLAG", CanBeNull = false, DbType = "INT")]
        public int OutputFlag { get; set; }

        /// <summary>
        /// 業務内容
        /// </summary>
        [Column(Name = "GYOMUDETAIL", CanBeNull = false, DbType = "NVARCHAR")]
        public string GyomuDetail { get; set; }

        /// <summary>
        /// 基準時間
        /// </summary>
        [Column(Name = "TIME_BASE", CanBeNull = false, DbType = "INT")]
        public int TimeBase { get; set; }

        /// <summary>
        /// 折衝時間
        /// </summary>
        [Column(Name = "TIME_OVER", CanBeNull = false, DbType = "INT")]
        public int TimeOver { get; set; }

        /// <summary>
        /// 付箋フラグ
        /// </summary>
        [Column(Name = "FUSEN_FLAG", CanBeNull = false, DbType = "INT")]
        public int FusenFlag { get; set; }

        /// <summary>
        /// 付箋のX座標
        /// </summary>
        [Column(Name = "FUSEN_POS_X", CanBeNull = false, DbType = "INT")]
        public int FusenPosX { get; set; }

        /// <summary>
        /// 付箋のy座標
        /// </summary>
        [Column(Name = "FUSEN_POS_Y", CanBeNull = false, DbType = "INT")]
        public int FusenPosY { get; set; }

        /// <summary>
        /// 付箋の幅
        /// </summary>
        [Column(Name = "FUSEN_WIDTH", CanBeNull = false, DbType = "INT")]
        public int FusenWidth { get; set; }

        /// <summary>
        /// 付箋の高さ
        /// </summary>
        [Column(Name = "FUSEN_HEIGHT", CanBeNull = false, DbType = "INT")]
        public int FusenHeight { get; set; }

        /// <summary>
        /// 付箋の色
        /// </summary>
        [Column(Name = "FUSEN_COLOR", CanBeNull = false, DbType = "INT")]
        public int FusenColor { get; set; }

        /// <summary>
        /// インデント数
        /// </summary>
        [Column(Name = "INDENT_COUNT", CanBeNull = false, DbType = "INT")]
        public int IndentCount { get; set; }

        /// <summary>
        /// Rows written before the 1.1 step read 0 here, because that step added the column with
        /// DEFAULT 0.
        /// </summary>
        [Column(Name = "MINDMAP_SHOW_CHILDREN", CanBeNull = false, DbType = "INT")]
        public int MindMapShowChildren { get; set; }

        [Column(Name = "MINDMAP_SHOW_CONTENT", CanBeNull = false, DbType = "INT")]
        public int MindMapShowContent { get; set; }

        /// <summary>
        /// Together with the Y, width and height columns below, this also defaults to 0, so older
        /// rows report a zero position and size.
        /// </summary>
        [Column(Name = "MINDMAP_POS_X", CanBeNull = false, DbType = "INT")]
        public int MindMapPosX { get; set; }

        [Column(Name = "MINDMAP_POS_Y", CanBeNull = false, DbType = "INT")]
        public int MindMapPosY { get; set; }

        [Column(Name = "MINDMAP_WIDTH", CanBeNull = false, DbType = "INT")]
        public int MindMapWidth { get; set; }

        [Column(Name = "MINDMAP_HEIGHT", CanBeNull = false, DbType = "INT")]
        public int MindMapHeight { get; set; }

        /// <summary>
        /// 業務名を取得する（空の場合は遅刻・早退等）
        /// </summary>
        public string GetWorkName()
        {
            // Only the exact empty string is replaced; a null or whitespace-only name is returned
            // as it is. For example, "" gives "[遅刻・早退等]", and "会議" gives "会議".
            if (GyomuName == "")
            {
                return "[遅刻・早退等]";
            }
            return GyomuName;
        }

    }
}
