using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenleNo.Utils;
using RenleNo.Models;
using IOPath = System.IO.Path;

namespace RenleNo.Library
{
    public class FileLister
    {
        private readonly Sys sys;

        public FileLister(Sys sys)
        {
            this.sys = sys;
        }

        public IEnumerable<string> FilterFilesByExtension(
            IEnumerable<string> files,
            string extension)
        {
            return files.Where(
                f => string.Compare(IOPath.GetExtension(f), extension, true) == 0);
        }

        #region Local File Lister

        public IEnumerable<string> GetLocalFiles(string root)
        {
            var local_files = GetFilesInFolder(root);
            var local_folders = sys.GetFolders(root)
                .Where(it => ShouldInclude(it.Attributes))
                .Select(it => it.FullName)
                .ToList();
            var files_in_folder = local_folders.SelectMany(GetLocalFiles).ToList();
            return local_files.Concat(files_in_folder).ToList();
        }

        public IEnumerable<FileEntryDetails> GetLocalFolders(string root)
        {
            var top_level_folders = GetLocalFoldersExcludingBin(root).ToList();
            var folders = top_level_folders
                .SelectMany(folder => InternalGetLocalFolders(folder.FullName))
                .ToList();

            var combined = top_level_folders.Concat(folders).ToList();

            if (!combined.Any())
            {
                combined.Add(new FileEntryDetails(root, FileAttributes.Normal, null));
            }
            
            return combined;
        }

        #endregion

        #region Remote File Lister

        public IEnumerable<FileEntryDetails> GetRemoteFiles(Cloud cloud)
        {
            IEnumerable<CloudFileSystemEntry> entries;
            AppOrCloudInitializationResult result;

            entries = cloud.GetFileSystemEntries(
                "/",
                CloudSearchOption.AllDirectories,
                out result,
                null);

            if (entries == null)
            {
                return Enumerable.Empty<FileEntryDetails>();
            }

            return from it in entries
                   where !(it is CloudDirectory)
                   select new FileEntryDetails(
                       GetFullPath(it),
                       FileAttributes.Normal,
                       null);
        }

        public IEnumerable<FileEntryDetails> GetRemoteFolders(Cloud cloud)
        {
            IEnumerable<CloudFileSystemEntry> entries;
            AppOrCloudInitializationResult result;

            entries = cloud.GetFileSystemEntries(
                "/",
                CloudSearchOption.AllDirectories,
                out result,
                null);

            if (entries == null)
            {
                return Enumerable.Empty<FileEntryDetails>();
            }

            return from it in entries
                   where it is CloudDirectory
                   select new FileEntryDetails(
                       GetFullPath(it),
                       FileAttributes.Directory,
                       null);
        }

        #endregion

        #region Helpers

        private IEnumerable<string> GetFilesInFolder(string path)
        {
            return sys.GetFiles(path)
                .Where(it => ShouldInclude(it.Attributes))
                .Select(it => it.FullName)
                .ToList();
        }

        private IEnumerable<FileEntryDetails> GetLocalFoldersExcludingBin(string path)
        {
            return sys.GetFolders(path)
                .Where(it => ShouldInclude(it.Attributes))
                .Where(it => string.Compare(IOPath.GetFileName(it.FullName), "BIN", true) != 0)
                .ToList();
        }

        private IEnumerable<FileEntryDetails> InternalGetLocalFolders(string path)
        {
            var top_level_folders = sys.GetFolders(path)
                .Where(it => ShouldInclude(it.Attributes))
                .ToList();

            var all_folders = top_level_folders
                .SelectMany(folder => InternalGetLocalFolders(folder.FullName))
                .ToList();

            return top_level_folders.Concat(all_folders).ToList();
        }

        private static bool ShouldInclude(FileAttributes attributes)
        {
            return (attributes & FileAttributes.Hidden) == 0 &&
                   (attributes & FileAttributes.System) == 0;
        }

        private static string GetFullPath(CloudFileSystemEntry entry)
        {
            return entry.GetFullName().IncludeLeadingSlash();
        }

        #endregion

    }
}
