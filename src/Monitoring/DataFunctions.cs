/*
 * Lists data operations for monitor results, implicitly numbered 0 to 4.
 */
namespace Cymevio.Database.Monitoring
{
    public enum DataFunctions : int
    {
        Count,
        Sum,
        RotateRowToColumn,
        RemoveParentheses,
        RemoveColumnHeader
    }
}
