/*
 * Wraps one ADO.NET connection made by the engine's DbProviderFactory. Connect creates and opens
 * it, and ExecuteSelect fills a DataTable through the same factory's data adapter. Every query
 * locks the connection object, and Dispose takes the same lock. Threads that share a provider
 * therefore run one query at a time, and disposal waits for a running query.
 */
using System;
using System.Data;
using System.Data.Common;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Provider
{
    public enum ProviderType
    {
        None,
        MySql,
        Oracle,
        PostgreSQL,
        SQLServer,
        FireBird,
        MongoDB
    }

    /// <summary>
    /// One connection to one database through the engine's ADO.NET client.
    /// </summary>
    public class DatabaseProvider : IDisposable
    {
        /// <summary>
        /// MongoProvider passes null here and overrides Connect, Disconnect and Dispose.
        /// </summary>
        readonly DbProviderFactory factory;
        protected DbConnection connection;

        public DatabaseProvider(ProviderType providerType, DbProviderFactory factory)
        {
            ProviderType = providerType;
            this.factory = factory;
        }

        public ProviderType ProviderType { get; private set; }

        /// <summary>
        /// Opens the connection, so a wrong host or login throws here.
        /// </summary>
        public virtual void Connect(string connectionString)
        {
            connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
        }

        public virtual void Disconnect()
        {
            // Closing keeps the object and its connection string, so OpenConnection can reopen it
            // later.
            if (connection != null)
            {
                connection.Close();
            }
        }

        public virtual void OpenConnection()
        {
            // Connect must have run first, because connection is null before it.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        public virtual void CloseConnection()
        {
            connection.Close();
        }

        public virtual DbCommand GetDbCommand(string sql)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        public DataTable ExecuteSelect(string sql)
        {
            return ExecuteSelect(sql, QueryCommandType.Text);
        }

        /// <summary>
        /// A function or procedure is called through a select of its call.
        /// </summary>
        public virtual DataTable ExecuteSelect(string sql, QueryCommandType commandType)
        {
            if (commandType == QueryCommandType.ProcedureOrFunction)
            {
                // For example, "pg_stat(1)" becomes "select pg_stat(1)". Arguments are not quoted
                // or changed.
                sql = "select " + sql;
            }
            DataTable table = new DataTable();
            // The lock is on the connection object, so concurrent selects on one provider queue up
            // instead of sharing the connection.
            lock (connection)
            {
                using (DbDataAdapter adapter = factory.CreateDataAdapter())
                {
                    adapter.SelectCommand = GetDbCommand(sql);
                    // Fill opens a closed connection itself and closes it again afterwards. A
                    // connection that is already open is left open.
                    adapter.Fill(table);
                }
            }
            return table;
        }

        /// <summary>
        /// Waits for a query that is still running on the connection.
        /// </summary>
        public virtual void Dispose()
        {
            if (connection != null)
            {
                lock (connection)
                {
                    connection.Dispose();
                }
            }
        }
    }
}
