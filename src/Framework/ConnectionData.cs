using Cymevio.Database.Provider;

namespace Cymevio.Framework.Data
{
    /// <summary>
    /// A saved connection of the project: its name, engine and connection string.
    /// </summary>
    public class ConnectionData
    {
        public string Name { get; set; }
        public ProviderType ProviderType { get; set; }
        public string ConnectionString { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
