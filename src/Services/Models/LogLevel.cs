/*
 * Log severity levels, numbered by default as Info 0, Warn 1, Error 2.
 */
namespace AlviVan.Services.Models
{
    public enum LogLevel
    {
        Info,
        Warn,
        Error
    }
}
