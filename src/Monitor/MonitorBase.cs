/*
 * Defines the monitor model: containers hold groups for one database engine, groups hold items,
 * and each item carries a query plus settings for aggregation, charting, refresh and optional
 * parameters. MonitorBaseData supplies the shared naming. SQLServerMonitorContainer fills its list
 * with six predefined SQL Server groups. At run time an item opens its own database provider
 * through Connect and keeps it for later calls. SubtractLastReading turns cumulative server
 * counters into per-interval changes by keeping the previous raw table, keyed to the parameter
 * value it was read under.
 */
using System;
using System.Collections.Generic;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Monitoring.Charting;
using System.Windows.Forms.DataVisualization.Charting;
using Cymevio.Database.Monitoring;
using System.Windows.Forms;
using Cymevio.Database.Monitoring.Monitors.SQLServer;
using Cymevio.Common.Framework;
using Cymevio.Framework.Win;
using Cymevio.Database.Logic.Win;

namespace Cymevio.Database.Monitor
{
    /// <summary>
    /// Shared naming for containers, groups and items; setting Name also overwrites Title, so a
    /// distinct title must be assigned after the name.
    /// </summary>
    public class MonitorBaseData
    {
        string _name = string.Empty;
        string _title = string.Empty;
        string _description = string.Empty;

        public MonitorBaseData()
        {
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; Title = value; }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        
    }
    /// <summary>
    /// Holds the monitor groups for one database engine; DbEngine stays ProviderType.None until a
    /// derived container sets it, and the Items setter can replace the whole list.
    /// </summary>
    public class MonitorDataContainer : MonitorBaseData
    {
        ProviderType _DbEngine = ProviderType.None;
        List<MonitorGroup> items = new List<MonitorGroup>();

        public MonitorDataContainer() : base() {
        }
        public ProviderType DbEngine
        {
            get { return _DbEngine; }
            set { _DbEngine = value; }
        }
        public List<MonitorGroup> Items
        {
            get { return items; }
            set { items = value; }
        }
    }

    /// <summary>
    /// Marks the engine as SQL Server and fills Items with six groups in a fixed order, each
    /// configured by its own type's constructor.
    /// </summary>
    public class SQLServerMonitorContainer : MonitorDataContainer
    {
        public SQLServerMonitorContainer()
        {
            DbEngine = ProviderType.SQLServer;

            Items.Add(new SQLServerCPUUsage());
            Items.Add(new MonitorGroupIO());
            Items.Add(new SQLServerPerformance());
            Items.Add(new SQLServerSessions());
            Items.Add(new MGProcesses());
            Items.Add(new SQLServerHistory());
        }
       
        /// <summary>
        /// Builds a group with two live items on the same sp_who 'active' query: a chart item that
        /// counts rows by dbname, and a table item with a TimeInterval of 5000. The group is
        /// appended to Items before it is filled and is also returned, so each call adds another
        /// group.
        /// </summary>
        MonitorGroup GetProcessList()
        {
            MonitorGroup MG = new MonitorGroup();

            Items.Add(MG);
            MG.Title = "Process List";
            // Name is set after Title here, and the Name setter copies into Title, so both end up
            // as "Process List".
            MG.Name = "Process List";
            MonitorItem activeSQL = new MonitorItem();
            activeSQL.Title = "Process List";
            activeSQL.Live = true;
            activeSQL.AggregateResult = true;
            activeSQL.Function = "COUNT";
            activeSQL.ColumnName = "dbname";
            activeSQL.DataQuery = "exec sp_who 'active'";

            MG.Items.Add(activeSQL);

            
            // This series plots a column named admin against a DateTime X axis as a fast line, and
            // belongs only to the counting item.
            Series s = new Series();
            s.YValueMembers = "admin";
            s.XValueType = ChartValueType.DateTime;
            s.IsValueShownAsLabel = false;
            s.ChartType = SeriesChartType.FastLine;
            activeSQL.Series.Add(s);

            // Reusing the variable starts a second, separate item; the first one is already in
            // MG.Items.
            activeSQL = new MonitorItem();

            activeSQL.Visualize = MonitorItem.VisualizeStyle.Table;
            activeSQL.Title = "Process List";
            activeSQL.Live = true;
            activeSQL.TimeInterval = 5000;
            activeSQL.AggregateResult = true;
            // With ColumnName empty, Init adds no double columns to ResultTable for this item.
            activeSQL.Function = "";
            activeSQL.ColumnName = "";
            activeSQL.DataQuery = "exec sp_who 'active'";

            MG.Items.Add(activeSQL);

            return MG;
        }
        /// <summary>
        /// Builds a group of two live items over sys.dm_io_virtual_file_stats joined to
        /// sys.databases: one sums num_of_reads, the other num_of_writes, each grouped by database
        /// name. dbname is the label column and the summed alias is ValueColumnName. The group goes
        /// into Items before it is returned.
        /// </summary>
        MonitorGroup MonitorIOForDatabases()
        {
            MonitorGroup MG = new MonitorGroup();

            Items.Add(MG);
            MG.Name = "Read&Write Monitor";
            // Title is set after Name, so it keeps its own text instead of the copy made by the
            // Name setter.
            MG.Title = "Total I/O for each database";
            MonitorItem MR = new MonitorItem();

            MR.Title = "Number Of Reads";
            MR.Live = true;
            MR.AggregateResult = true;
            MR.Function = "SUM";
            MR.ColumnName = "dbname";
            MR.ValueColumnName = "NumberOfReads";

            // The aliases dbname and NumberOfReads in this query must match ColumnName and
            // ValueColumnName above, or the item looks for columns the result lacks.
            MR.DataQuery = " SELECT name AS 'dbname', " +
                                  "  SUM(num_of_reads) AS 'NumberOfReads' " +
                            " FROM sys.dm_io_virtual_file_stats(NULL, NULL) I " +
                               "   INNER JOIN sys.databases D " +
                                  "         ON I.database_id = d.database_id " +
                            " GROUP BY name ORDER BY 'NumberOfReads' DESC ";

            MG.Items.Add(MR);


            MonitorItem MW = new MonitorItem();
            MW.Title = "Number Of Writes";
            MW.Live = true;
            MW.AggregateResult = true;
            MW.Function = "SUM";
            MW.ColumnName = "dbname";
            MW.ValueColumnName = "NumberOfWrites";

            MW.DataQuery = " SELECT name AS 'dbname', " +
                                  " SUM(num_of_writes) AS 'NumberOfWrites' " +
                            " FROM sys.dm_io_virtual_file_stats(NULL, NULL) I " +
                               "   INNER JOIN sys.databases D " +
                                  "         ON I.database_id = d.database_id " +
                            " GROUP BY name ORDER BY 'NumberOfWrites' DESC ";

            MG.Items.Add(MW);
            return MG;
        }
        /// <summary>
        /// Builds a CPU and memory group from sysprocesses joined to sys.databases on dbid: one
        /// item sums cpu per database and the other sums memusage. Their aliases CPU and MEMO match
        /// each item's ValueColumnName.
        /// </summary>
        MonitorGroup MonitorCPUUsage()
        {
            MonitorGroup MG = new MonitorGroup();

            Items.Add(MG);
            MG.Name = "CPU&&Memory Status";
            MG.Title = "CPU and Memory Usage";
            MonitorItem MR = new MonitorItem();

            MR.Title = "CPU Ticks";
            MR.Live = true;
            MR.AggregateResult = true;
            MR.Function = "SUM";
            MR.ColumnName = "dbname";
            MR.ValueColumnName = "CPU";
            MR.DataQuery = " SELECT db.name AS dbname, SUM(sys.cpu) AS CPU " +
                        " FROM sysprocesses sys " +
                        " INNER JOIN sys.databases db " +
                         " ON sys.dbid = db.database_id " +
                         " GROUP BY db.name " +
                         "";

            MG.Items.Add(MR);

            MonitorItem MW = new MonitorItem();
            MW.Title = "Memory Ticks";
            MW.Live = true;
            MW.AggregateResult = true;
            MW.Function = "SUM";
            MW.ColumnName = "dbname";
            MW.ValueColumnName = "MEMO";

            MW.DataQuery = " SELECT db.name AS dbname, SUM(sys.memusage) AS MEMO " +
                            " FROM sysprocesses sys " +
                            " INNER JOIN sys.databases db " +
                            " ON sys.dbid = db.database_id " +
                            " GROUP BY db.name; ";

            MG.Items.Add(MW);
            return MG;
        }
    }
    /// <summary>
    /// One monitored query with its display and refresh settings. It also holds run-time state: the
    /// provider opened by Connect, the connection result, the chosen parameter value and the
    /// baseline used by SubtractLastReading. The control that shows it links itself back through
    /// Item.
    /// </summary>
    public class MonitorItem : MonitorBaseData
    {
        bool _Enable3D = false;
        float _PercentForHeight = 0;
        string _RotateColumns = "";
        
        public DataTable ResultTable = new DataTable();
        public DataTable OriginalResultTable = new DataTable();
        /// <summary>
        /// Each item starts with its own DataManager; setting UseParentData swaps it for the
        /// group's.
        /// </summary>
        DataManager dataManager = new DataManager();
        MonitorGroup _MonitorGroup;
        IMonitorItem _Item;

        DatabaseProvider provider;
        Cymevio.Framework.Data.ConnectionData _Connection;
        Type _DataQueryType;
        bool _useParentData = false;
        bool useOriginalResult = false;
        bool _UseResultTable;
        bool _AggregateResult;
        string _AxisYTitle = string.Empty;
        string _AxisXTitle = string.Empty;
        bool _DynamicSeries = true;
        string _Function = "";
        string _ColumnName = string.Empty;
        string _ColumnHeaderToRemove = string.Empty;
        string _ValueColumn = string.Empty;
        List<System.Windows.Forms.DataVisualization.Charting.Series> _Series = new List<System.Windows.Forms.DataVisualization.Charting.Series>();
        /// <summary>
        /// Default refresh period, which an item can override, as GetProcessList does with the same
        /// value.
        /// </summary>
        int _TimeInterval = 5000;
        int _numberOfPointsInChart = 100;
        string _TableName = string.Empty;
        string _SerieFields = string.Empty;
        string _OmitFields = string.Empty;
        VisualizeStyle visualize = VisualizeStyle.Chart;
        bool _LiveChart = false;
        bool _AddSeriesFromColumns = true;
        string sqlQuery = string.Empty;

        string _QueryCommand = string.Empty;
        string _CurrentParameterValue = string.Empty;
        string _ParameterName = string.Empty;
        string _ParameterQuery = string.Empty;
        bool _UseParameter = false ;
        /// <summary>
        /// Raw copy of the previous table passed to SubtractLastReading, and the parameter value it
        /// was read under; null until the first call.
        /// </summary>
        DataTable lastReading;
        string lastReadingParameter;
        /// <summary>
        /// Written by Connect: the last failure message, and whether the current provider
        /// connected.
        /// </summary>
        public string ConnectionFailedMsg = "";
        public bool Connected = false;

        public enum VisualizeStyle
        {
            Chart,
            Table,
            ChartAndTable
        }
        
        public MonitorItem()
            : base()
        {

        }
        /// <summary>
        /// Use this constructor when the item will set UseParentData, since that setter reads
        /// MonitorGroup.
        /// </summary>
        public MonitorItem(MonitorGroup mg)
            : base()
        {
            MonitorGroup = mg;
        }

        public bool Enable3D
        {
            set { _Enable3D = value; }
            get { return _Enable3D; }
        }
        public float PercentForHeight
        {
            set { _PercentForHeight = value; }
            get { return _PercentForHeight; }
        }
        public string RotateColumns
        {
            get { return _RotateColumns; }
            set { _RotateColumns = value; }
        }
        /// <summary>
        /// Adds one double column to ResultTable for each comma-separated name in ColumnName;
        /// "a,,b" gives columns a and b. A name that is already present makes DataTable throw a
        /// DuplicateNameException.
        /// </summary>
        void Init()
        {
            if (ColumnName != string.Empty)
            {
                var columns = ColumnName.Split(',');
                foreach (string column in columns)
                {
                    if (string.IsNullOrEmpty(column))
                        continue;
                    ResultTable.Columns.Add(column, typeof(double));
                }
            }
        }

        #region Properties
        public DataManager DataManager
        {
            get { return dataManager; }
            set { dataManager = value; }
        }
        public MonitorGroup MonitorGroup
        {
            set { _MonitorGroup = value; }
            get { return _MonitorGroup; }
        }
        public IMonitorItem Item
        {
            set { _Item = value; }
            get { return _Item; }
        }
        public DatabaseProvider Provider
        {
            set { provider = value; }
            get { return provider; }
        }
        public Cymevio.Framework.Data.ConnectionData Connection
        {
            set { _Connection = value; }
            get { return _Connection; }
        }
        public Type DataQueryType
        {
            set { _DataQueryType = value; }
            get { return _DataQueryType; }
        }
        public bool UseParentData
        {
            // MonitorGroup must be assigned first; reading DataManager from a null group throws.
            // Setting the flag to false still replaces dataManager with the group's.
            set { _useParentData = value; dataManager = MonitorGroup.DataManager; }
            get { return _useParentData; }
        }
        public bool UseOriginalResult
        {
            set { useOriginalResult = value; }
            get { return useOriginalResult; }
        }
        public string AxisYTitle
        {
            set { _AxisYTitle = value; }
            get { return _AxisYTitle; }
        }
        public string AxisXTitle
        {
            set { _AxisXTitle = value; }
            get { return _AxisXTitle; }
        }
        public bool UseResultTable
        {
            set { _UseResultTable = value; }
            get { return _UseResultTable; }
        }
        public bool DynamicSeries
        {
            set { _DynamicSeries = value; }
            get { return _DynamicSeries; }
        }
        public bool AggregateResult
        {
            set { _AggregateResult = value; }
            get { return _AggregateResult; }
        }
        public string Function
        {
            set { _Function = value; }
            get { return _Function; }
        }
        public string ColumnName
        {
            set { _ColumnName = value; }
            get { return _ColumnName; }
        }
        public string ColumnHeaderToRemove
        {
            set { _ColumnHeaderToRemove = value; }
            get { return _ColumnHeaderToRemove; }
        }
        public string ValueColumnName
        {
            set { _ValueColumn = value; }
            get { return _ValueColumn; }
        }
        
        public List<System.Windows.Forms.DataVisualization.Charting.Series> Series
        {
            set { _Series = value; }
            get { return _Series; }
        }
        public VisualizeStyle Visualize
        {
            set { visualize = value; }
            get { return visualize; }
        }
        public int TimeInterval
        {
            set { _TimeInterval = value; }
            get { return _TimeInterval; }
        }
        public int NumberOfPointsInChart
        {
            set { _numberOfPointsInChart = value; }
            get { return _numberOfPointsInChart; }
        }
        public bool Live
        {
            set { _LiveChart = value; }
            get { return _LiveChart; }
        }
        public string TableName
        {
            set { _TableName = value; }
            get { return _TableName; }
        }
        public string SerieFields
        {
            set { _SerieFields = value; }
            get { return _SerieFields; }
        }
        public string OmitFields
        {
            set { _OmitFields = value; }
            get { return _OmitFields; }
        }
        public bool AddSeriesFromColumns
        {
            set { _AddSeriesFromColumns = value; }
            get { return _AddSeriesFromColumns; }
        }
        public string DataQuery
        {
            // Setting DataQuery resets QueryCommand to the same text; setting QueryCommand alone
            // leaves DataQuery as it was.
            set { sqlQuery = value; QueryCommand = value; }
            get { return sqlQuery; }
        }
        public string QueryCommand
        {
            set { _QueryCommand = value; }
            get { return _QueryCommand; }
        }
        public string CurrentParameterValue
        {
            set { _CurrentParameterValue = value; }
            get { return _CurrentParameterValue; }
        }
        public string ParameterName
        {
            set { _ParameterName = value; }
            get { return _ParameterName; }
        }
        public string ParameterQuery
        {
            set { _ParameterQuery = value; }
            get { return _ParameterQuery; }
        }
        public bool UseParameter
        {
            set { _UseParameter = value; }
            get { return _UseParameter; }
        }
        #endregion

        /// <summary>
        /// The base version ignores the provider and returns an empty table with no columns.
        /// </summary>
        public virtual DataTable GetMonitorData(DatabaseProvider provider)
        {
            DataTable dt = new DataTable();
            return dt;
        }
        /// <summary>
        /// The base version returns an empty list, so GetParameterValues in the control leaves the
        /// combo box empty and selects nothing.
        /// </summary>
        public virtual List<string> GetParametersData()
        {
            List<string> parameters = new List<string>();
            return parameters;
        }
        /// <summary>
        /// Turns the counters of the first row into the change since the last reading for the same
        /// parameter value, leaving the server's statistics as they are; the first reading and the
        /// columns named in gauges keep their values.
        /// </summary>
        protected DataTable SubtractLastReading(DataTable table, params string[] gauges)
        {
            // The copy is taken before row 0 is changed, so the next call compares raw counters
            // rather than deltas.
            DataTable reading = table.Copy();
            // Subtraction needs a baseline read under the same parameter value, and a first row in
            // both tables. After switching the parameter, the first reading passes through
            // unchanged and becomes the new baseline.
            if (lastReading != null && lastReadingParameter == CurrentParameterValue && table.Rows.Count > 0 && lastReading.Rows.Count > 0)
            {
                foreach (DataColumn column in table.Columns)
                {
                    object now = table.Rows[0][column], last = lastReading.Rows[0][column.ColumnName];
                    // Every column that is not a gauge must hold integer-convertible values and
                    // also exist by name in the last reading. For example, reads of 1500 now and
                    // 1200 last give 300.
                    if (Array.IndexOf(gauges, column.ColumnName) < 0 && now != DBNull.Value && last != DBNull.Value)
                        table.Rows[0][column] = Convert.ToInt64(now) - Convert.ToInt64(last);
                }
            }
            // The baseline is updated on every call, including calls that subtracted nothing.
            lastReading = reading;
            lastReadingParameter = CurrentParameterValue;
            return table;
        }
        /// <summary>
        /// SetOrdinal(0) moves the new column to the front, ahead of the existing columns.
        /// </summary>
        public void AddColumn(DataTable table, string column, Type type)
        {
            table.Columns.Add(column, type).SetOrdinal(0);
        }
        /// <summary>
        /// Returns the existing provider without reconnecting once one is assigned. On failure it
        /// stores the message, clears Connected and the provider, so the next call tries again, and
        /// returns null instead of throwing.
        /// </summary>
        public DatabaseProvider Connect()
        {
            if (provider != null)
                return provider;
            try
            {
                // Connection must be set. The factory chooses the provider class from
                // Connection.ProviderType, and the connection string is opened afterwards. A
                // provider that is created but fails to connect is dropped, not kept.
                provider = Cymevio.Database.Provider.ProviderFactory.CreateProvider(Connection.ProviderType);
                provider.Connect(Connection.ConnectionString);
                Connected = true;
                return provider;
            }
            catch (Exception e)
            {
                ConnectionFailedMsg = e.Message;
                Connected = false;
                provider = null;
                return null;
            }
            
        }
    }
    /// <summary>
    /// A group is itself an item, so it carries its own query, connection and DataManager settings,
    /// which children can share through UseParentData. Its children are listed in Items. IsRunning
    /// and UseGroupasItem are plain flags with no logic here.
    /// </summary>
    public class MonitorGroup : MonitorItem
    {
        List<MonitorItem> items = new List<MonitorItem>();
        bool _IsRunning = false;
        bool _UseGroupasItem = false;

        public MonitorGroup() : base() { 
        }
        public bool IsRunning
        {
            get { return _IsRunning; }
            set { _IsRunning = value; }
        }
        public bool UseGroupasItem
        {
            get { return _UseGroupasItem; }
            set { _UseGroupasItem = value; }
        }
        public List<MonitorItem> Items
        {
            set { items = value; }
            get { return items; }
        }
        

    }
}
