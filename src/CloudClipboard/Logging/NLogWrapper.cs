/*
 * Adapts the ILog interface to NLog, writing every overload at Info level; the color argument is
 * ignored.
 */
using System;
using System.Drawing;
using NLog;
using RenleNo.Utils;

namespace CloudClipboard.Logging
{
    public class NLogWrapper : ILog
    {
        /// <summary>
        /// GetCurrentClassLogger names the logger after this wrapper class, so entries show its
        /// name rather than the calling class.
        /// </summary>
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void Log(Exception ex)
        {
            _logger.Info(ex.ToString());
        }

        public void Log(Color color, string message)
        {
            _logger.Info(message);
        }

        /// <summary>
        /// NLog builds the message from format and args.
        /// </summary>
        public void Log(string format, params object[] args)
        {
            _logger.Info(format, args);
        }

        public void Log(string message)
        {
            _logger.Info(message);
        }
    }
}
