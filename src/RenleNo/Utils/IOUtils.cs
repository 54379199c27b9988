/*
 * Creates the folder and any missing parents; a folder that already exists is left as it is.
 */
using System.IO;

namespace RenleNo.Utils
{
    public static class IOUtils
    {
        public static void EnsureDirectoryExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
