/*
 * Turns a monitor item's data into the table a visualizer shows. GetData picks the source in this
 * order: the parent group's result (or its raw result table), the item's own GetMonitorData when
 * DataQuery is empty, or DataQuery run on the provider. Only the DataQuery path goes on to the
 * Function step. That step dispatches on an exact name to one of the reshaping methods below.
 * CountOfColumn, SumOfColumn and RotateRowToColumn build a new table, while RemoveParentheses and
 * RemoveColumnHeader change the table they are given and return it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using System.IO;


namespace Cymevio.Database.Monitoring.Charting
{
    public class DataManager
    {
        public MonitorItem monItem;

        public DataManager()
        { }

        /// <summary>
        /// A null provider yields an empty table with no columns, and monItem is not read at all.
        /// </summary>
        public DataTable GetData(DatabaseProvider provider,MonitorItem monItem)
        {
            DataTable table = null;

            if (provider == null)
            {
                return new DataTable();
            }

            if (monItem.UseParentData)
            {
                table = monItem.MonitorGroup.GetMonitorData(provider);
                // GetMonitorData is still called before OriginalResultTable is read; in
                // SQLServerPerformance that call is what fills OriginalResultTable.
                if (monItem.UseOriginalResult)
                {
                    table = monItem.MonitorGroup.OriginalResultTable;
                }
            }
            else
        
            //actual data taking from sql
            if (monItem.DataQuery == string.Empty)
            {
                // The else above binds to this if, so an item that does not use parent data and
                // has an empty DataQuery fetches its own data, and no Function is applied to it.
                table = monItem.GetMonitorData(provider);
            }
            else
            {
                //original data provider
                if (provider.ProviderType == ProviderType.MongoDB)
                {
                    // For MongoDB the query runs as a JSON command. The table used is the one
                    // named TableName in the DataSet that the returned table belongs to, not the
                    // returned table itself.
                    MongoProvider mp = (MongoProvider)provider;

                    JsonQueryData qd = new JsonQueryData();
                    qd.FullCommand = monItem.DataQuery;

                    DataTable result = mp.ExecuteCommandAsTable(ref qd);

                    DataSet set = result.DataSet;
                    table = set.Tables[monItem.TableName];
                    
                }
                else
                {
                    table = provider.ExecuteSelect(monItem.DataQuery);
                }
                //--------------------------------------
                
                
                if (monItem.Function != string.Empty)
                {
                    // Names are compared exactly and case-sensitively; a Function matching none of
                    // the five names leaves the query result unchanged.
                    if (monItem.Function == "COUNT")
                    {
                        table = CountOfColumn(table, monItem.ColumnName);
                    } else
                        if (monItem.Function == "SUM")
                        {
                            table = SumOfColumn(table, monItem.ColumnName, monItem.ValueColumnName);
                        }
                        else 
                            if (monItem.Function == "RemoveParentheses")
                            {
                                table = RemoveParentheses(table);
                            }else
                                if (monItem.Function == "RemoveColumnHeader")
                                {
                                    table = RemoveColumnHeader(table,monItem.ColumnHeaderToRemove);
                                }
                                else
                                    if (monItem.Function == "RotateRowsToColumn")
                                    {
                                        table = RotateRowToColumn(table,monItem);
                                    }  
                }
            }
            return table;
        }

        /// <summary>
        /// Counts non-empty values of columnName, grouped by Path.GetFileName of each value, so a
        /// full path and a bare file name with the same last part count together. The result is one
        /// row with a double column per key: values a, b, a and an empty cell give a = 2 and b = 1.
        /// </summary>
        public DataTable CountOfColumn(DataTable table, string columnName)
        {

            Dictionary<string, double> dict = new Dictionary<string, double>();



            foreach (DataRow row in table.Rows)
            {
                object obj = row[columnName];

                string valNew = "";

                // byte[] cells are read as UTF-8 text, so binary columns group by their string
                // content.
                if (obj is byte[])
                {
                    valNew = System.Text.Encoding.UTF8.GetString((byte[])obj);
                }
                else
                {
                    valNew = obj.ToString();
                }
                
                // DBNull also ends up here, because its ToString is empty, so null cells never
                // become columns.
                if (valNew == string.Empty)
                {
                    continue;
                }

                double count = 0;
                string path = Path.GetFileName(valNew);


                if (dict.TryGetValue(path, out count))
                {
                    dict[path] = count + 1;
                }
                else
                {
                    dict.Add(path, 1);
                }
            }

            //---------------------


            DataTable newTable = new DataTable(table.TableName);
            foreach (string key in dict.Keys)
            {
                newTable.Columns.Add(key, typeof(double));
            }

            DataRow newRow = newTable.NewRow();
            newTable.Rows.Add(newRow);

            foreach (string key in dict.Keys)
            {
                double value = dict[key];
                newRow[key] = value;
            }

            return newTable;
        }

        /// <summary>
        /// Sums valueColumn per distinct nameColumn value into one row with a double column per
        /// name: rows (x, 2), (y, 3), (x, 5) give x = 7 and y = 3. Unlike CountOfColumn, names are
        /// used as they are, without Path.GetFileName.
        /// </summary>
        public DataTable SumOfColumn(DataTable table, string nameColumn, string valueColumn)
        {
            Dictionary<string, double> dict = new Dictionary<string, double>();
            foreach (DataRow row in table.Rows)
            {
                object obj = row[nameColumn];
                object val = row[valueColumn];
                double value = 0;

                // DBNull counts as 0, and anything else goes through double.Parse in the current
                // culture. This happens before the empty-name check, so non-numeric text throws
                // even on a row that would be skipped.
                if (val != DBNull.Value)
                {
                    value = double.Parse(val.ToString());
                }

                string valNew = "";

                if (obj is byte[])
                {
                    valNew = System.Text.Encoding.UTF8.GetString((byte[])obj);
                }
                else
                {
                    valNew = obj.ToString();
                }


                if (valNew == string.Empty)
                {
                    continue;
                }

                double sum = 0;
                if (dict.TryGetValue(valNew, out sum))
                {
                    dict[valNew] = sum + value;
                }
                else
                {
                    dict.Add(valNew, value);
                }
            }


            //---------------------


            DataTable newTable = new DataTable(table.TableName);
            foreach (string key in dict.Keys)
            {
                newTable.Columns.Add(key, typeof(double));
            }

            DataRow newRow = newTable.NewRow();
            newTable.Rows.Add(newRow);

            foreach (string key in dict.Keys)
            {
                double val = dict[key];
                newRow[key] = val;
            }

            return newTable;
        }

        /// <summary>
        /// Cuts every cell at its first '(' and trims trailing spaces, so "12 (ms)" becomes "12";
        /// cells without '(' keep their value.
        /// </summary>
        public DataTable RemoveParentheses(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn c in table.Columns)
                {
                    string valNew = row[c].ToString();
                    int index = valNew.IndexOf('(');
                    if (index != -1)
                    {
                        row[c] = valNew.Substring(0, index).TrimEnd();
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Pivots rows into one row: each row's columnA text becomes a new long column holding that
        /// row's columnB value. Rows (cache, 5) and (free, 22) give one row with cache = 5 and free
        /// = 22.
        /// </summary>
        public DataTable RotateRowToColumn(DataTable table, MonitorItem item)
        {
             // ColumnA,ColumnB
            string columnA = item.RotateColumns.Split(',')[0]; // it has the value 'memory free' that will be the name of the new column
            string columnB = item.RotateColumns.Split(',')[1]; // it has the value '$22' that will be the value of the new column
    
            //all the fields containing these values will be omitted
            string[] omitFields = item.OmitFields.Split(',');

            DataTable newTable = new DataTable();
            newTable.BeginInit();
            newTable.BeginLoadData();

            // The single output row is added before any column exists; each column added later
            // starts as DBNull in it and is set in the same iteration.
            DataRow row = newTable.NewRow();
            newTable.Rows.Add(row);

            foreach (DataRow oldRow in table.Rows)
            {
                    //old row header value
                string newHeaderColumn = oldRow[columnA].ToString();

                // OmitFields is matched as whole, exact values, and against the name before
                // ColumnHeaderToRemove is stripped.
                if (omitFields.Contains(newHeaderColumn))
                {
                    continue;
                }

                if (item.ColumnHeaderToRemove != string.Empty)
                {
                    newHeaderColumn = newHeaderColumn.Replace(item.ColumnHeaderToRemove, "");
                }
                

                    //old row column B value
                long val = long.Parse(oldRow[columnB].ToString());

                //create the new column
                newTable.Columns.Add(newHeaderColumn, typeof(long));

                //assign to the new column the old column B value
                row[newHeaderColumn] = val;
            }

            // These close the BeginInit and BeginLoadData calls made before the loop.
            newTable.EndInit();
            newTable.EndLoadData();
            return newTable;
        }

        /// <summary>
        /// Removes every occurrence of text from each column name, in place. text must not be
        /// empty, because string.Replace throws on an empty search string.
        /// </summary>
        public DataTable RemoveColumnHeader(DataTable table, string text)
        {
            foreach (DataColumn c in table.Columns)
            {
                c.ColumnName = c.ColumnName.Replace(text, "");
            }

            return table;
        }

    }
}
