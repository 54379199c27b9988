/*
 * Defines the operations each cloud backend must provide: a reachability check, space info and
 * URL, folder lookup and creation, upload, download, listing and deletion. Apart from the
 * reachability check and the two properties, every operation reports its status through an out
 * AppOrCloudInitializationResult, which callers check alongside the returned entry, stream or
 * flag. Paths are plain strings. Uploads take a nullable modification date and a
 * CancellationToken. Listings take a CloudSearchOption and an optional set of paths for filtering.
 */
namespace RenleNo.Library
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using RenleNo.BLTypes;
    using RenleNo.Utils;

    public interface Cloud
    {
        bool CheckCloudAccessable();
        CloudSpaceInfo CloudSpaceInfo { get; }

        string CloudURL { get; } 

        CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result);
        CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result);

        bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out AppOrCloudInitializationResult result);
        Stream DownloadFile(string path, out AppOrCloudInitializationResult result);

        CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result);
        IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null);
        void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result);
    }
}
