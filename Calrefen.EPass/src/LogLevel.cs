namespace Calrefen.ePass
{
    /// <summary>
    /// Definition of the available log level
    /// </summary>
    public enum LogLevel
    {
        None = 0,
        Error = 1,
        Warn = 2,
        Info = 3,
        Debug = 4,
        Trace = 5
    } 
}
