/*
 * Finds the folder the program runs from and builds paths inside a CloudClipboard folder under the
 * user's local application data.
 */
using System;
using RenleNo.Library;
using System.IO;
using RenleNo.Utils;

namespace CloudClipboard
{
    public class AppPathManager
    {
        public static readonly AppPathManager Instance = new AppPathManager();
        public string ExePath
        {
            get
            {
                // CodeBase is a file URI, so LocalPath turns it into a plain file system path.
                return new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            }
        }
        public string ExeDirPath
        {
            get
            {
                return Path.GetDirectoryName(ExePath);
            }
        }
        public string NavigateAppDataPath(string relativePath)
        {
            var localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appDataPath = Path.Combine(localAppDataPath, "CloudClipboard");
            // The folder is ensured on each call, so callers can write the returned path directly.
            IOUtils.EnsureDirectoryExists(appDataPath);
            return Path.Combine(appDataPath, relativePath);
        }
    }
}
