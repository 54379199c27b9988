/*
 * A logging sink with plain, formatted, colored and exception overloads. The colored overload
 * takes a System.Drawing.Color.
 */
namespace RenleNo.Utils
{
    using System;
    using System.Drawing;

    public interface ILog
    {
        void Log(string message);

        void Log(string format, params object[] args);

        void Log(Color color, string message);

        void Log(Exception ex);
    }
}
