/*
 * Stands in for the ADO.NET path for MongoDB. Connect opens a client on the URL's database and
 * pings it, so a bad address fails there. ExecuteCommandAsTable parses a db.name(args) line into a
 * command document and runs it. AddTable then flattens the reply recursively into tables of one
 * DataSet. Disconnect and Dispose do nothing here.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Cymevio.Database.Provider.Data;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Cymevio.Database.Provider
{
    /// <summary>
    /// Runs MongoDB shell commands such as db.serverStatus({mem:1}) and returns their result as
    /// tables: the command's own table, and one table per sub-document named
    /// command_field (serverStatus_mem), joined to its parent row by _id and _parentid.
    /// </summary>
    public class MongoProvider : DatabaseProvider
    {
        IMongoDatabase database;
        /// <summary>
        /// Ids are never reset, so they stay unique across all tables and calls for the provider's
        /// lifetime.
        /// </summary>
        int nextId;

        public MongoProvider() : base(ProviderType.MongoDB, null)
        {
        }

        public override void Connect(string connectionString)
        {
            MongoUrl url = new MongoUrl(connectionString);
            // The database named in the URL is used, or admin when the URL names none.
            database = new MongoClient(url).GetDatabase(url.DatabaseName ?? "admin");
            database.RunCommand<BsonDocument>(new BsonDocument("ping", 1));
        }

        public override void Disconnect()
        {
        }

        public override void Dispose()
        {
        }

        public DataTable ExecuteCommandAsTable(ref JsonQueryData queryData)
        {
            // For example, "db.serverStatus({mem:1})" gives the name serverStatus and the text
            // {mem:1}. That builds the command {serverStatus: 1, mem: 1}. Empty parentheses give
            // just {serverStatus: 1}.
            Match match = Regex.Match(queryData.FullCommand, @"^\s*db\.(\w+)\s*\((.*)\)\s*;?\s*$", RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new ArgumentException("Not a MongoDB command: " + queryData.FullCommand);
            }
            string commandName = match.Groups[1].Value;
            BsonDocument command = new BsonDocument(commandName, 1);
            if (match.Groups[2].Value.Trim().Length > 0)
            {
                command.AddRange(BsonDocument.Parse(match.Groups[2].Value));
            }
            BsonDocument result = database.RunCommand<BsonDocument>(command);
            // Only the command's own table is returned. The sub-document tables can be reached
            // through its DataSet.
            return AddTable(new DataSet(), commandName, result, DBNull.Value);
        }

        DataTable AddTable(DataSet set, string tableName, BsonDocument document, object parentId)
        {
            // A sub-document name that repeats, such as two rows nested under the same name, adds
            // rows to the existing table.
            DataTable table = set.Tables.Contains(tableName) ? set.Tables[tableName] : set.Tables.Add(tableName);
            if (!table.Columns.Contains("_id"))
            {
                table.Columns.Add("_id", typeof(int));
                table.Columns.Add("_parentid", typeof(int));
            }
            // The id is taken before the elements are walked, so child rows get it as their
            // _parentid.
            int id = ++nextId;
            DataRow row = table.NewRow();
            row["_id"] = id;
            row["_parentid"] = parentId;
            foreach (BsonElement element in document)
            {
                if (element.Value.IsBsonDocument)
                {
                    // For example, mem inside serverStatus adds a row to serverStatus_mem whose
                    // _parentid is this row's _id. The sub-document gets no column in the parent
                    // table.
                    AddTable(set, tableName + "_" + element.Name, element.Value.AsBsonDocument, id);
                    continue;
                }
                if (!table.Columns.Contains(element.Name))
                {
                    // Columns are typed object because a field can hold different BSON types from
                    // one reply to the next.
                    table.Columns.Add(element.Name, typeof(object));
                }
                // A BSON null maps to null, which is stored as DBNull because a DataRow needs
                // DBNull for a missing value.
                row[element.Name] = BsonTypeMapper.MapToDotNetValue(element.Value) ?? DBNull.Value;
            }
            table.Rows.Add(row);
            return table;
        }
    }
}
