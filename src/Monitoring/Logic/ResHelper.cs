using System.Resources;

namespace Cymevio.Database.Logic
{
    /// <summary>
    /// The SQL texts in Queries.resx, by name.
    /// </summary>
    public static class ResHelper
    {
        static readonly ResourceManager queries = new ResourceManager("Cymevio.Database.Logic.Queries", typeof(ResHelper).Assembly);

        public static string GetResource(string name)
        {
            return queries.GetString(name);
        }
    }
}
