/*
 * Assembles the Firebird monitoring catalogue. The constructor tags the container with the
 * Firebird provider type and appends one MonitorGroup per builder method to the inherited Items
 * list. Most builders return a live table item over one of the server's MON$ monitoring tables,
 * set with the Function name RemoveColumnHeader and the prefix MON$. The memory group instead
 * holds two prebuilt item classes. No method in this class runs a query; DataQuery, Function,
 * ColumnName and AggregateResult are only stored for the code that consumes the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cymevio.Database.Monitor
{
    public class FirebirdMonitor : MonitorDataContainer
    {
        #region PROCESS_DTL
        /// <summary>
        /// Left joins link each attachment to its memory, I/O and record statistics through
        /// mon$stat_id, so an attachment with no matching statistics row still appears, with nulls
        /// in those columns. last_trans_dts is the newest timestamp among that attachment's
        /// transactions, and ordering by it descending lists the most recently active connections
        /// first. current_connection repeats the caller's own attachment id on every row, so it can
        /// be compared with attach_id. Only attachments whose mon$state is 1 are returned.
        /// </summary>
        string process_Monitor = @"
select
   a.mon$remote_address  remote_ip
  ,current_connection my_attach
  ,a.mon$attachment_id attach_id
  ,a.mon$stat_id       stat_id
  ,a.mon$server_pid    server_pid
  ,a.mon$remote_pid    remote_pid
  ,u.mon$memory_used      used_memory -- memory allocations from fb pools
  ,u.mon$memory_allocated alloc_by_os -- bytes actually allocated by the os
  ,(select max(t.mon$timestamp) from mon$transactions t
    where t.mon$attachment_id=a.mon$attachment_id ) as last_trans_dts
  ,s.mon$page_reads reads
  ,s.mon$page_writes writes
  ,s.mon$page_fetches fetches
  ,s.mon$page_marks marks     -- number of pages with changes pending
  ,r.mon$record_seq_reads seq_reads -- (number of records read sequentially)
  ,r.mon$record_idx_reads idx_reads -- (number of records read via an index)
  ,r.mon$record_inserts ins_cnt --(number of inserted records)
  ,r.mon$record_updates upd_cnt --(number of updated records)
  ,r.mon$record_deletes del_cnt -- (number of deleted records)
  ,r.mon$record_backouts bk_outs
  ,a.mon$timestamp     dts
  ,a.mon$remote_process  remote_process
from mon$attachments a
left join mon$memory_usage u on a.mon$stat_id=u.mon$stat_id
left join mon$io_stats s on a.mon$stat_id=s.mon$stat_id
left join mon$record_stats r on a.mon$stat_id=r.mon$stat_id
where mon$state=1
order by last_trans_dts desc";

#endregion
        /// <summary>
        /// Groups are appended in the order of these calls, so Items holds Process List first and
        /// Call Stack last.
        /// </summary>
        public FirebirdMonitor()
            : base()
        { 
            DbEngine = Provider.ProviderType.FireBird;

            // process_Monitor is a field initializer, and those run before any constructor body,
            // so the query is already set when GetProcessListDetailed reads it here.
            Items.Add(GetProcessList());
            Items.Add(GetProcessListDetailed());
            Items.Add(GetTRANSACTIONS());
            Items.Add(GetSTATEMENTS());
            Items.Add(GetMEMORY_USAGE());
            Items.Add(GetIO_STATS());
            Items.Add(GetRECORD_STATS());
            Items.Add(GetCALL_STACK());
        }

        /// <summary>
        /// Both items run the same MON$ATTACHMENTS query. The first pairs AggregateResult with the
        /// COUNT function on the attachment-name column. The second shows the full rows as a table,
        /// with the MON$ prefix set for removal.
        /// </summary>
        private MonitorGroup GetProcessList()
        {
            
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Process List";
            mg.Name = "Process List";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Process List (Attachments)";
            mi.Live = true;
            mi.AggregateResult = true;
            mi.Function = "COUNT";
            mi.ColumnName = "MON$ATTACHMENT_NAME";
            mi.DataQuery = "select * from MON$ATTACHMENTS";
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Process List (Attachments)";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            // Each table item in this class that strips headers sets this Function name together
            // with ColumnHeaderToRemove; ColumnName stays empty because no single column is
            // targeted.
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$ATTACHMENTS";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetProcessListDetailed()
        {

            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Process Monitor";
            mg.Name = "Process Monitor";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Detailed Process Information";
            mi.Live = true;
            mi.AggregateResult = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            // The query aliases every column (remote_ip, attach_id and so on), so its headers
            // carry no MON$ prefix and no header removal is configured for this item.
            mi.DataQuery = process_Monitor;
            mg.Items.Add(mi);

            return mg;
        }

        /// <summary>
        /// Same single-item shape as the statements, I/O, record-statistics and call-stack
        /// builders: one live table over one MON$ table, with the MON$ prefix marked for removal.
        /// </summary>
        private MonitorGroup GetTRANSACTIONS()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Name = "Transactions";
            mg.Title = "Transactions";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Transactions";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$TRANSACTIONS";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetSTATEMENTS()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Name = "Statements";
            mg.Title = "Statements";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Statements";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$STATEMENTS";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetIO_STATS()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Name = "IO_STATS";
            mg.Title = "I/O Statistics";

            MonitorItem mi = new MonitorItem();
            mi.Title = "I/O Statistics";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$IO_STATS";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetMEMORY_USAGE()
        {
            // The collection initializer calls Add on the Items collection the group already owns
            // rather than assigning a new one. It therefore depends on MonitorGroup creating Items
            // in its constructor.
            return new MonitorGroup
            {
                Title = "Memory Usage",
                Name = "Memory Usage",
                Items =
                {
                    new Monitoring.Monitors.FirebirdMemoryUsage(),
                    new Monitoring.Monitors.FirebirdMemoryUsageTable()
                }
            };
        }

        private MonitorGroup GetRECORD_STATS()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Name = "Record Statistics";
            mg.Title = "Record Statistics";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Record Statistics";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$RECORD_STATS";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetCALL_STACK()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Name = "Call Stack";
            mg.Title = "Call Stack";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Call Stack";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$CALL_STACK";
            mg.Items.Add(mi);

            return mg;
        }

        private MonitorGroup GetCONTEXT_VARIABLES()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "CONTEXT VARIABLES";
            mg.Name = "CONTEXT VARIABLES";

            MonitorItem mi = new MonitorItem();
            mi.Title = "CONTEXT_VARIABLES";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.AggregateResult = false;
            mi.Function = "RemoveColumnHeader";
            mi.ColumnName = "";
            mi.ColumnHeaderToRemove = "MON$";
            mi.DataQuery = "select * from MON$CONTEXT_VARIABLES";
            mg.Items.Add(mi);

            return mg;
        }
    }
}
