using CloudClipboard.Logging;

namespace RenleNo.Utils.Logging
{
    /// <summary>
    /// The log for code that is handed no ILog.
    /// </summary>
    public static class LogManager
    {
        public static ILog Logger { get; } = new NLogWrapper();
    }
}
