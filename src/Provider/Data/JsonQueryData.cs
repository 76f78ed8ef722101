namespace Cymevio.Database.Provider.Data
{
    public enum QueryCommandType
    {
        Text,
        ProcedureOrFunction
    }

    /// <summary>
    /// A MongoDB shell command such as db.serverStatus({mem:1}).
    /// </summary>
    public class JsonQueryData
    {
        public string FullCommand { get; set; }
    }
}
