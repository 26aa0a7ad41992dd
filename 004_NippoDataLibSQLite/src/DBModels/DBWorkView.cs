/*
 * Maps a WORK_VIEW row, a work item joined with its report's date and holiday flag, so work rows
 * can be read with those two report values at hand. GetCreateQuery builds the view from WORK_DATA
 * and NIPPO_DATA, and GetDBWorkData turns a row back into a DBWorkData for writing to WORK_DATA;
 * NippoChecker reaches GetWorkName through that copy. Setters use SetProperty, which raises
 * PropertyChanged only on a changed value.
 */
using NippoDataLib.SQLite.Core.Models;
using System;
using System.Data.Linq.Mapping;

namespace NippoDataLib.SQLite.DBModels
{
    /// <summary>
    /// 作業ビュー (WORK_VIEW): WORK_DATA's columns with its report's date and holiday flag; each
    /// property raises PropertyChanged when set, and the text columns start empty. LINQ to SQL
    /// maps no column declared in a base class, so WORK_DATA's columns stand here again.
    /// </summary>
    [Table(Name = "WORK_VIEW")]
    public class DBWorkView
        : DBModelBase
    {
        /// <summary>
        /// The fields match DBWorkData's one for one, names and types alike, since GetDBWorkData
        /// copies by property name and hands each value to the DBWorkData setter unchanged.
        /// </summary>
        private long _id;
        private long _nippoId;
        private int _workOrder;
        private long? _workLink;
        private string _contentType = "";
        private string _gyomuName = "";
        private int _outputFlag;
        private string _gyomuDetail = "";
        private int _timeBase;
        private int _timeOver;
        private int _fusenFlag;
        private int _fusenPosX;
        private int _fusenPosY;
        private int _fusenWidth;
        private int _fusenHeight;
        private int _fusenColor;
        private int _indentCount;
        private int _mindMapShowChildren;
        private int _mindMapShowContent;
        private int _mindMapPosX;
        private int _mindMapPosY;
        private int _mindMapWidth;
        private int _mindMapHeight;
        private int _isRestItem;
        /// <summary>
        /// The two report values come from NIPPO_DATA through the join; GetDBWorkData leaves them
        /// behind because DBWorkData has no such properties.
        /// </summary>
        private long _nippoDate;
        private int _holidayFlag;

        [Column(Name = "ID", IsPrimaryKey = true, DbType = "INT")]
        public long ID { get { return _id; } set { SetProperty(ref _id, value); } }

        /// <summary>
        /// No ForeignKey attribute here, unlike DBWorkData: this maps a view, which has no
        /// constraints of its own.
        /// </summary>
        [Column(Name = "NIPPO_ID", CanBeNull = false, DbType = "INT")]
        public long NippoID { get { return _nippoId; } set { SetProperty(ref _nippoId, value); } }

        [Column(Name = "WORK_ORDER", CanBeNull = false, DbType = "INT")]
        public int WorkOrder { get { return _workOrder; } set { SetProperty(ref _workOrder, value); } }

        [Column(Name = "WORK_LINK", CanBeNull = true, DbType = "INT")]
        public long? WorkLink { get { return _workLink; } set { SetProperty(ref _workLink, value); } }

        [Column(Name = "CONTENT_TYPE", CanBeNull = false, DbType = "NVARCHAR")]
        public string ContentType { get { return _contentType; } set { SetProperty(ref _contentType, value); } }

        [Column(Name = "GYOMUNAME", CanBeNull = false, DbType = "NVARCHAR")]
        public string GyomuName { get { return _gyomuName; } set { SetProperty(ref _gyomuName, value); } }

        [Column(Name = "OUTPUT_FLAG", CanBeNull = false, DbType = "INT")]
        public int OutputFlag { get { return _outputFlag; } set { SetProperty(ref _outputFlag, value); } }

        [Column(Name = "GYOMUDETAIL", CanBeNull = false, DbType = "NVARCHAR")]
        public string GyomuDetail { get { return _gyomuDetail; } set { SetProperty(ref _gyomuDetail, value); } }

        [Column(Name = "TIME_BASE", CanBeNull = false, DbType = "INT")]
        public int TimeBase { get { return _timeBase; } set { SetProperty(ref _timeBase, value); } }

        [Column(Name = "TIME_OVER", CanBeNull = false, DbType = "INT")]
        public int TimeOver { get { return _timeOver; } set { SetProperty(ref _timeOver, value); } }

        [Column(Name = "FUSEN_FLAG", CanBeNull = false, DbType = "INT")]
        public int FusenFlag { get { return _fusenFlag; } set { SetProperty(ref _fusenFlag, value); } }

        [Column(Name = "FUSEN_POS_X", CanBeNull = false, DbType = "INT")]
        public int FusenPosX { get { return _fusenPosX; } set { SetProperty(ref _fusenPosX, value); } }

        [Column(Name = "FUSEN_POS_Y", CanBeNull = false, DbType = "INT")]
        public int FusenPosY { get { return _fusenPosY; } set { SetProperty(ref _fusenPosY, value); } }

        [Column(Name = "FUSEN_WIDTH", CanBeNull = false, DbType = "INT")]
        public int FusenWidth { get { return _fusenWidth; } set { SetProperty(ref _fusenWidth, value); } }

        [Column(Name = "FUSEN_HEIGHT", CanBeNull = false, DbType = "INT")]
        public int FusenHeight { get { return _fusenHeight; } set { SetProperty(ref _fusenHeight, value); } }

        [Column(Name = "FUSEN_COLOR", CanBeNull = false, DbType = "INT")]
        public int FusenColor { get { return _fusenColor; } set { SetProperty(ref _fusenColor, value); } }

        [Column(Name = "INDENT_COUNT", CanBeNull = false, DbType = "INT")]
        public int IndentCount { get { return _indentCount; } set { SetProperty(ref _indentCount, value); } }

        [Column(Name = "MINDMAP_SHOW_CHILDREN", CanBeNull = false, DbType = "INT")]
        public int MindMapShowChildren { get { return _mindMapShowChildren; } set { SetProperty(ref _mindMapShowChildren, value); } }

        [Column(Name = "MINDMAP_SHOW_CONTENT", CanBeNull = false, DbType = "INT")]
        public int MindMapShowContent { get { return _mindMapShowContent; } set { SetProperty(ref _mindMapShowContent, value); } }

        [Column(Name = "MINDMAP_POS_X", CanBeNull = false, DbType = "INT")]
        public int MindMapPosX { get { return _mindMapPosX; } set { SetProperty(ref _mindMapPosX, value); } }

        [Column(Name = "MINDMAP_POS_Y", CanBeNull = false, DbType = "INT")]
        public int MindMapPosY { get { return _mindMapPosY; } set { SetProperty(ref _mindMapPosY, value); } }

        [Column(Name = "MINDMAP_WIDTH", CanBeNull = false, DbType = "INT")]
        public int MindMapWidth { get { return _mindMapWidth; } set { SetProperty(ref _mindMapWidth, value); } }

        [Column(Name = "MINDMAP_HEIGHT", CanBeNull = false, DbType = "INT")]
        public int MindMapHeight { get { return _mindMapHeight; } set { SetProperty(ref _mindMapHeight, value); } }

        [Column(Name = "IS_REST_ITEM", CanBeNull = false, DbType = "INT")]
        public int IsRestItem { get { return _isRestItem; } set { SetProperty(ref _isRestItem, value); } }

        [Column(Name = "NIPPODATE", CanBeNull = false, DbType = "BIGINT")]
        public long NippoDate { get { return _nippoDate; } set { SetProperty(ref _nippoDate, value); } }

        [Column(Name = "HOLIDAY_FLAG", CanBeNull = false, DbType = "INT")]
        public int HolidayFlag { get { return _holidayFlag; } set { SetProperty(ref _holidayFlag, value); } }

        /// <summary>
        /// The CREATE VIEW of the class's table. It takes WORK_DATA's columns as they stand, so
        /// that the update steps can run it over the older WORK_DATA layouts.
        /// </summary>
        public static string GetCreateQuery(Type type)
        {
            // Reads the Table attribute of the given type, so typeof(DBWorkView) yields CREATE
            // VIEW WORK_VIEW; a type without the attribute leaves table null and the next line
            // throws.
            var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute));
            // The INNER JOIN drops any work row whose NIPPO_ID matches no report row; a report
            // with three works gives three view rows, each with that report's NIPPODATE and
            // HOLIDAY_FLAG.
            return "CREATE VIEW " + table.Name + " AS SELECT WORK_DATA.*, NIPPO_DATA.NIPPODATE, NIPPO_DATA.HOLIDAY_FLAG"
                + " FROM WORK_DATA INNER JOIN NIPPO_DATA ON WORK_DATA.NIPPO_ID = NIPPO_DATA.ID;";
        }

        /// <summary>
        /// The WORK_DATA row to insert or update: every WORK_DATA column of this row.
        /// </summary>
        public DBWorkData GetDBWorkData()
        {
            // A fresh row whose fields then take this row's values; setting them raises
            // PropertyChanged on the new object, which nothing has subscribed to yet.
            var workData = new DBWorkData();
            // Walks DBWorkData's public properties, which are its column properties, and asks this
            // class for each by name; a DBWorkData property missing here makes GetProperty return
            // null and the copy throw.
            foreach (var property in typeof(DBWorkData).GetProperties())
            {
                // Values go across as objects, so each keeps its value and type; a null WorkLink
                // stays null.
                property.SetValue(workData, GetType().GetProperty(property.Name).GetValue(this));
            }
            // The copy is detached from this row: later edits to either one don't reach the other.
            return workData;
        }
    }
}
