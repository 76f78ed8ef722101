/*
 * Shared fixtures for the tests. They provide fixed connections to local servers, containers built
 * the way the program builds them, and a provider that answers from tables the test supplies. A
 * message service records messages instead of showing dialogs, and Ui runs the WinForms message
 * loop on the test thread. TableProvider answers either directly from ExecuteSelect or through a
 * TableCommand whose reader walks the same table, so code reading through a DbCommand gets the
 * same data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Data;
using Cymevio.Framework.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Monitoring.Tests
{
    static class Servers
    {
        /// <summary>
        /// A method rather than a field, so each test gets its own ConnectionData that it may
        /// change, or pass a wrong password to.
        /// </summary>
        public static ConnectionData PostgreSQL(string password = "monitor")
        {
            return new ConnectionData { Name = "pg", ProviderType = ProviderType.PostgreSQL, ConnectionString = "Host=127.0.0.1;Port=5432;Username=monitor;Password=" + password + ";Database=monitor" };
        }
        /// <summary>
        /// Unlike PostgreSQL, these are single shared instances, so tests must not change them.
        /// </summary>
        public static readonly ConnectionData MySql = new ConnectionData { Name = "my", ProviderType = ProviderType.MySql, ConnectionString = "Server=127.0.0.1;Port=3306;User ID=monitor;Password=monitor;Database=monitor" };
        public static readonly ConnectionData FireBird = new ConnectionData { Name = "fb", ProviderType = ProviderType.FireBird, ConnectionString = "DataSource=127.0.0.1;Port=3050;Database=/var/lib/firebird/3.0/data/monitor.fdb;User=MONITOR;Password=monitor;Charset=UTF8" };
        /// <summary>
        /// serverSelectionTimeoutMS makes an unreachable MongoDB server fail within five seconds.
        /// </summary>
        public static readonly ConnectionData MongoDB = new ConnectionData { Name = "mongo", ProviderType = ProviderType.MongoDB, ConnectionString = "mongodb://127.0.0.1:27017/admin?serverSelectionTimeoutMS=5000" };
    }

    static class Containers
    {
        /// <summary>The engine's container, built as the program builds it.</summary>
        public static MonitorDataContainer For(ProviderType engine)
        {
            // InitMonitors runs before GetMonitorContainer. Each call builds a new monitor, so
            // tests never share containers.
            DatabaseMonitor monitor = new DatabaseMonitor();
            monitor.InitMonitors();
            return monitor.GetMonitorContainer(engine);
        }
    }

    /// <summary>Answers every query with a table that the test gives, and records the queries.</summary>
    class TableProvider : DatabaseProvider
    {
        readonly Func<string, DataTable> answer;
        public readonly List<string> Queries = new List<string>();

        /// <summary>
        /// The base gets null as its second argument, and nothing here opens a connection.
        /// </summary>
        public TableProvider(ProviderType providerType, Func<string, DataTable> answer) : base(providerType, null)
        {
            this.answer = answer;
        }
        public override DataTable ExecuteSelect(string sql, QueryCommandType commandType)
        {
            // Every query text is recorded before it is answered.
            Queries.Add(sql);
            return answer(sql);
        }
        public override DbCommand GetDbCommand(string sql)
        {
            Queries.Add(sql);
            // Code that reads through a command gets a TableCommand over the same answer.
            return new TableCommand(answer(sql));
        }
        /// <summary>
        /// Opening and closing do nothing, so code that opens a connection before querying still
        /// runs.
        /// </summary>
        public override void OpenConnection() { }
        public override void CloseConnection() { }

        /// <summary>
        /// Columns are split at commas and get DataTable's default type, string, so a value like 3
        /// is stored as the text "3". Each row's values go in column order.
        /// </summary>
        public static DataTable Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(',')) table.Columns.Add(column);
            foreach (object[] row in rows) table.Rows.Add(row);
            return table;
        }
    }

    /// <summary>
    /// A command that ignores its text. Only ExecuteDbDataReader matters, and it returns a reader
    /// over the given table.
    /// </summary>
    class TableCommand : DbCommand
    {
        readonly DataTable table;
        public TableCommand(DataTable table) { this.table = table; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return null; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override int ExecuteNonQuery() { return 0; }
        public override object ExecuteScalar() { return null; }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return null; }
        /// <summary>
        /// Each execution creates a fresh reader over the same table.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return table.CreateDataReader(); }
    }

    class RecordingMessages : IMessageService
    {
        /// <summary>
        /// Messages are kept in order, so tests can count errors and warnings.
        /// </summary>
        public readonly List<string> Errors = new List<string>(), Warnings = new List<string>();
        public void ShowErrorDialog(string message) { Errors.Add(message); }
        /// <summary>
        /// Exceptions are recorded by their message only.
        /// </summary>
        public void ShowErrorDialog(Exception exception) { Errors.Add(exception.Message); }
        public void ShowWarningDialog(string message) { Warnings.Add(message); }
    }

    static class Ui
    {
        /// <summary>Makes the thread run WinForms continuations, as the program's UI thread does.</summary>
        public static void Prepare()
        {
            // Otherwise awaited work would resume on a pool thread instead of the thread that
            // pumps the window messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        /// <summary>
        /// The condition is checked before each pump, so one that is already true returns at once.
        /// Otherwise it handles pending window messages every 20 ms and fails with "timed out"
        /// after the given seconds, 30 by default.
        /// </summary>
        public static void PumpUntil(Func<bool> done, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
