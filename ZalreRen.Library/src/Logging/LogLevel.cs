/*
 * Logging severities; default enum numbering gives Info 0, Warning 1, Error 2.
 */
namespace ZalreRen.Library.Logging
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
