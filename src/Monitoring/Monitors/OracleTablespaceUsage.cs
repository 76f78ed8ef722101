/*
 * Loads tablespace figures from the Oracle_Tablespace_Usage resource query and appends an Info
 * text column to the returned table. An empty result is turned into a single row that says No
 * Data. Otherwise only the first row is checked: if its PercentUsed is above 85, its Info gets a
 * message with that number; otherwise Info is an empty string.
 */
using System;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring.Monitors
{
    public class OracleTablespaceUsage : MonitorItem
    {
        public OracleTablespaceUsage()
            : base()
        {
            Title = "Tablespace Usage";
            Live = true;
            Visualize = VisualizeStyle.Table;
            QueryCommand = ResHelper.GetResource("Oracle_Tablespace_Usage");
        }
        
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            DataTable result = provider.ExecuteSelect(QueryCommand);

            // The column is added to every result, so callers see Info even on the No Data path.
            result.Columns.Add("Info",typeof(string));

            if (result.Rows.Count == 0)
            {
                DataRow emptyRow = result.NewRow();
                emptyRow["Info"] = "No Data";
                result.Rows.Add(emptyRow);
                return result;
            }

            string info = "";
            // The value is parsed from its string form with the current culture. A DBNull value
            // gives an empty string, and Double.Parse then throws FormatException.
            Double percentUsed = Double.Parse(result.Rows[0]["PercentUsed"].ToString());
            
            // Strictly greater than: 85 leaves Info empty, while 90.5 gives "Free space:90.5".
            if (percentUsed > 85)
            {
                info += "Free space:" + percentUsed;
            }

            result.Rows[0]["Info"] = info;

            return result;
        }
    }
} //end of namespace
