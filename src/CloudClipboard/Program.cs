/*
 * Starts the Windows Forms app on MainForm and logs, as fatal through NLog, any exception that
 * escapes either the UI thread or the wider app domain.
 */
using System;
using System.Windows.Forms;
using NLog;

namespace CloudClipboard
{
    static class Program
    {
        /// <summary>
        /// A static constructor runs before Main, so the app-domain handler is in place before any
        /// form code runs.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject need not be an Exception; `as` then yields null, but the message
                // is still logged.
                LogManager.GetCurrentClassLogger().Fatal("Unhandled exception has been occurred in the current app domain.", e.ExceptionObject as Exception);
            }
            catch
            {
            }
        }

        [STAThread]
        static void Main()
        {
            // Subscribed before Application.Run, so exceptions thrown in form event handlers reach
            // this handler.
            Application.ThreadException += Application_ThreadException;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm());
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // The empty catch keeps a logging failure from raising a new exception inside the
            // handler.
            try
            {
                LogManager.GetCurrentClassLogger().Fatal("Unhandled exception has been occurred in the application thread.", e.Exception);
            }
            catch
            {
            }
        }
    }
}
