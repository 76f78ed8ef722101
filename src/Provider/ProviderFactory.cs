/*
 * Maps each ProviderType to a ready DatabaseProvider. The relational engines share
 * DatabaseProvider with their client library's factory singleton, and MongoDB gets MongoProvider,
 * which does not use ADO.NET.
 */
using System;

namespace Cymevio.Database.Provider
{
    public static class ProviderFactory
    {
        public static DatabaseProvider CreateProvider(ProviderType providerType)
        {
            switch (providerType)
            {
                case ProviderType.PostgreSQL:
                    return new DatabaseProvider(providerType, Npgsql.NpgsqlFactory.Instance);
                case ProviderType.MySql:
                    return new DatabaseProvider(providerType, MySqlConnector.MySqlConnectorFactory.Instance);
                case ProviderType.FireBird:
                    return new DatabaseProvider(providerType, FirebirdSql.Data.FirebirdClient.FirebirdClientFactory.Instance);
                case ProviderType.SQLServer:
                    return new DatabaseProvider(providerType, System.Data.SqlClient.SqlClientFactory.Instance);
                case ProviderType.Oracle:
                    return new DatabaseProvider(providerType, System.Data.OracleClient.OracleClientFactory.Instance);
                case ProviderType.MongoDB:
                    return new MongoProvider();
                default:
                    // None, and any other value not listed, throws instead of returning a
                    // provider.
                    throw new NotSupportedException("No provider for " + providerType);
            }
        }
    }
}
