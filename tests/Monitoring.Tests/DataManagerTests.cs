/*
 * Checks the reshaping that DataManager.GetData applies to one query result, chosen by
 * MonitorItem.Function. The cases are counting or summing values per name into a single row,
 * trimming parenthesised suffixes and header prefixes, and turning name/value rows into columns.
 * Each test feeds a hand-built table through a TableProvider and asserts on the returned columns
 * and cells.
 */
using System;
using System.Data;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring.Charting;
using Cymevio.Database.Provider;
using Xunit;

namespace Monitoring.Tests
{
    public class DataManagerTests
    {
        /// <summary>
        /// The provider returns the same table for any query text, so the result depends only on
        /// the item's settings. DataQuery is set to a non-empty text before GetData runs.
        /// </summary>
        static DataTable Run(MonitorItem item, DataTable rows)
        {
            item.DataQuery = "select";
            return new DataManager().GetData(new TableProvider(ProviderType.PostgreSQL, q => rows), item);
        }

        [Fact]
        public void CountGroupsByFileNameAndSkipsEmptyValues()
        {
            // Both paths end in a.fdb, so only the file name counts: a.fdb gets 2 and b gets 1,
            // while the empty string and DBNull add no column.
            DataTable result = Run(new MonitorItem { Function = "COUNT", ColumnName = "db" },
                TableProvider.Table("db", new object[] { "/data/a.fdb" }, new object[] { "/other/a.fdb" }, new object[] { "b" }, new object[] { "" }, new object[] { DBNull.Value }));
            Assert.Equal(new[] { "a.fdb", "b" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2.0, result.Rows[0]["a.fdb"]);
            Assert.Equal(1.0, result.Rows[0]["b"]);
        }

        [Fact]
        public void SumAddsValuesPerNameAndNullAsZero()
        {
            // x gets 5 plus 0 for its DBNull, giving 5.0, and y's text "2.5" becomes the double
            // 2.5.
            DataTable result = Run(new MonitorItem { Function = "SUM", ColumnName = "dbname", ValueColumnName = "reads" },
                TableProvider.Table("dbname,reads", new object[] { "x", "5" }, new object[] { "x", DBNull.Value }, new object[] { "y", "2.5" }));
            Assert.Equal(5.0, result.Rows[0]["x"]);
            Assert.Equal(2.5, result.Rows[0]["y"]);
        }

        [Fact]
        public void RemoveParenthesesAndRemoveColumnHeader()
        {
            DataTable result = Run(new MonitorItem { Function = "RemoveParentheses" }, TableProvider.Table("state", new object[] { "Idle (2)" }, new object[] { "Run" }));
            Assert.Equal(new object[] { "Idle", "Run" }, result.Rows.Cast<DataRow>().Select(r => r[0]));

            result = Run(new MonitorItem { Function = "RemoveColumnHeader", ColumnHeaderToRemove = "MON$" }, TableProvider.Table("MON$STATE,MON$USER"));
            Assert.Equal(new[] { "STATE", "USER" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            // AddColumn places the new column ahead of the existing ones rather than at the end.
            new MonitorItem().AddColumn(result, "Warning", typeof(string));
            Assert.Equal(new[] { "Warning", "STATE", "USER" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void RotateRowsToColumnOmitsFieldsAndStripsTheHeader()
        {
            MonitorItem item = new MonitorItem { Function = "RotateRowsToColumn", RotateColumns = "Variable_name,Value", ColumnHeaderToRemove = "Com_", OmitFields = "Com_show_status" };
            // OmitFields drops Com_show_status, and the other names lose the Com_ prefix and
            // become columns; the text "7" comes back as a long.
            DataTable result = Run(item, TableProvider.Table("Variable_name,Value",
                new object[] { "Com_select", "7" }, new object[] { "Com_show_status", "3" }, new object[] { "Com_insert", "2" }));
            Assert.Equal(new[] { "select", "insert" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(7L, result.Rows[0]["select"]);
        }
    }
}
