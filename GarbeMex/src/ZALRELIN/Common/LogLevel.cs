/*
 * Severity names that Logger.Write puts in brackets before each line.
 */
namespace ZALRELIN.Common
{
    public enum LogLevel
    {
        All,
        Debug,
        Info,
        RunInfo,
        Error
    }
}
