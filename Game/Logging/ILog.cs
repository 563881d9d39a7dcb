/*
 * Logging contract with plain and categorized info messages, and warnings.
 */
namespace SongsOfConquest
{
    public interface ILog
    {
        void Info(string message);
        void Info(string message, LogCategory category);
        void Warning(string message);
    }

    public enum LogCategory
    {
        Data,
    }
}
