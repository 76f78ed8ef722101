/*
 * Defines a table-style monitor listing costly cached SQL Server query plans, with the chosen
 * columns aggregated per predicate. GetMonitorData uses only the provider it is given and runs one
 * fixed batch against it.
 */
using System;
using System.Data;
using Cymevio.Database.Provider;
using Cymevio.Database.Monitor;


namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class ExpensiveQueriesSQLServer : MonitorItem
    {
        
        public ExpensiveQueriesSQLServer()
        {
            Title = "Expensive Queries";
            Visualize = VisualizeStyle.Table;
        }

        /// <summary>
        /// The item's own fields play no part in the query.
        /// </summary>
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            // The batch reads uncommitted and shreds the plan XML of each plan cached with
            // UseCounts above 10. It pairs each statement with its Table Scan predicates and the
            // operator whose EstimateCPU is highest. Of the rows with SubTreeCost above 1, the top
            // 50 by EstimatedRows go into @result. The final SELECT groups @result by predicate
            // and takes the maximum of each column separately, so one output row can mix values
            // from different plans. GrossCost is SubTreeCost times UseCounts, rounded to 3 places:
            // 2.5 and 40 give 100.
            string query = @"

SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED ;

declare @result table 
(
		--QueryPlan xml,
		ExpensivePredicate nvarchar(max),			
		EstimateCPU float,				
		EstimatedRows float,
		PhysicalOp nvarchar(30),
		LogicalOp nvarchar(30),
		EstimateIO float,		
        PlanHandle varbinary(100),
        [Statement] nvarchar(max),
        OptimizationLevel nvarchar(30),
        SubTreeCost float,
        UseCounts int, 
        SizeInBytes int
);

WITH XMLNAMESPACES (DEFAULT 'http://schemas.microsoft.com/sqlserver/2004/07/showplan'),
core AS (
        SELECT
                --eqp.query_plan AS [QueryPlan],				
                ecp.plan_handle [PlanHandle],
                q.[Text] AS [Statement],				
				t.value('(@ScalarString)[1]', 'nvarchar(1024)') ExpensivePredicate,
				ISNULL(CAST(r.value('(@EstimateRows)[1]', 'VARCHAR(128)') as float),0) as EstimatedRows,				
				r.value('(@PhysicalOp)[1]', 'nvarchar(30)') PhysicalOp,
				r.value('(@LogicalOp)[1]', 'nvarchar(30)') LogicalOp,
				r.value('(@EstimateIO)[1]', 'nvarchar(30)') EstimateIO,
				r.value('(@EstimateCPU)[1]', 'nvarchar(30)') EstimateCPU,
				n.value('(@StatementOptmLevel)[1]', 'VARCHAR(25)') AS OptimizationLevel ,
                ISNULL(CAST(n.value('(@StatementSubTreeCost)[1]', 'VARCHAR(128)') as float),0) AS SubTreeCost ,
                ecp.usecounts [UseCounts],
                ecp.size_in_bytes [SizeInBytes]
        FROM
                sys.dm_exec_cached_plans AS ecp
                CROSS APPLY sys.dm_exec_query_plan(ecp.plan_handle) AS eqp
                CROSS APPLY sys.dm_exec_sql_text(ecp.plan_handle) AS q
                CROSS APPLY query_plan.nodes ('/ShowPlanXML/BatchSequence/Batch/Statements/StmtSimple') AS qn ( n )
				CROSS APPLY query_plan.nodes ('/ShowPlanXML/BatchSequence/Batch/Statements/StmtSimple/QueryPlan//RelOp[@PhysicalOp=""Table Scan""]/TableScan/Predicate/ScalarOperator') AS qt ( t )
				CROSS APPLY query_plan.nodes ('/ShowPlanXML/BatchSequence/Batch/Statements/StmtSimple/QueryPlan//RelOp[@EstimateCPU = max(/ShowPlanXML/BatchSequence/Batch/Statements/StmtSimple/QueryPlan//RelOp/@EstimateCPU)]') AS qr ( r )
		WHERE 
			UseCounts > 10
)
insert @result
SELECT TOP 50        
		--QueryPlan,
		ExpensivePredicate,			
		EstimateCPU,				
		EstimatedRows,
		PhysicalOp,
		LogicalOp,
		EstimateIO,		
        PlanHandle,
        [Statement],
        OptimizationLevel,
        SubTreeCost,
        UseCounts,        
        SizeInBytes
FROM
        core
WHERE SubTreeCost > 1
order by EstimatedRows DESC

SELECT 
		ExpensivePredicate,			
		max(EstimateCPU) as EstimateCPU,				
		max(EstimatedRows) as EstimatedRows,
		max(PhysicalOp) as PhysicalOp,
		max(LogicalOp) as LogicalOp,
		max(EstimateIO) as EstimateIO,		
        max(PlanHandle) as PlanHandle,
        max([Statement]) as [Statement],
        max(OptimizationLevel) as OptimizationLevel,
        max(SubTreeCost) as SubTreeCost,
        max(UseCounts) as UseCounts,
        round(max(SubTreeCost) * max(UseCounts),3) [GrossCost],
        max(SizeInBytes) as SizeInBytes
	FROM @result
	group by ExpensivePredicate
	order by EstimatedRows DESC
";

            return provider.ExecuteSelect(query);
        }
    }
}
