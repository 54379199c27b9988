/*
 * Adapts a SkyDrive API client to the Cloud interface and keeps every path under a fixed app root
 * folder. Each public method roots the caller's path with GetRootedPath and hands it to an
 * internal method. That method resolves folders through client.Folders or a server lookup, then
 * converts the client's entries or metadata into CloudFile and CloudDirectory objects. A full
 * listing is cached in _allFiles, and quota info is refreshed at construction and after each
 * successful upload. Most outcomes are reported through AppOrCloudInitializationResult out
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RenleNo.BLTypes;
using RenleNo.Library.SkyDriveApi;
using RenleNo.Library.SkyDriveApi.Objects;
using RenleNo.Utils;

namespace RenleNo.Library.CloudImplementations
{
    using SkyDrive = RenleNo.Library.SkyDriveApi.SkyDrive;

    public class SkyDriveCloud : Cloud
    {
        /// <summary>
        /// Every rooted path begins with this. GetRootedPath leaves paths that already start with
        /// it unchanged, and ConvertFolderEntryToCloudEntry strips it to build ExactFullPath.
        /// </summary>
        public const string RootFolder = "/CloudClipboard";
        /// <summary>
        /// Guards _cloudSpaceInfo between the writer, RefreshCloudSpaceInfo, and the reader, the
        /// CloudSpaceInfo getter.
        /// </summary>
        protected readonly object _cloudSpaceInfoLockObject = new object();

        SkyDrive client;

        /// <summary>
        /// Null until AllFiles is first read. After that it is replaced only when
        /// GetFileSystemEntriesInternal runs with AllDirectories.
        /// </summary>
        List<OneDriveFolderEntryInfo> _allFiles;

        /// <summary>
        /// DownloadFileInternal finds files only in this list, so a file added after the list was
        /// filled is found only after a new AllDirectories listing.
        /// </summary>
        List<OneDriveFolderEntryInfo> AllFiles
        {
            get 
            {
                if (_allFiles == null)
                {
                    AppOrCloudInitializationResult result;
                    // The listing's result is discarded, and the list is stored whatever it holds.
                    _allFiles = client.ListAll(out result);
                }

                return _allFiles;
            }

            set { _allFiles = value; }
        }
        readonly ILog _logger;

        readonly CloudHelper _cloudHelper;

        protected CloudSpaceInfo _cloudSpaceInfo;
        public CloudSpaceInfo CloudSpaceInfo
        {
            get
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    // Hands out a new instance built from the two quota values, not the object
                    // held here; it stays null until one refresh has succeeded.
                    return _cloudSpaceInfo == null ? 
                        null : 
                        new CloudSpaceInfo(_cloudSpaceInfo.QuotaBytesUsed, _cloudSpaceInfo.QuotaBytesTotal);
                }
            }
        }

        public string CloudURL
        {
            get { return "https://onedrive.live.com"; }
        }

        /// <summary>
        /// The client's app root folder is set before the quota query. A failed query leaves
        /// _cloudSpaceInfo null, and its result is dropped.
        /// </summary>
        public SkyDriveCloud(SkyDrive client, ILog logger)
        {
            this.client = client;
            client.CurrentAppRootFolder = RootFolder;
            _logger = logger;

            _cloudHelper = new CloudHelper(this);

            AppOrCloudInitializationResult result;
            RefreshCloudSpaceInfo(out result);
        }

        /// <summary>
        /// Matches only folders already present in client.Folders, by exact case-sensitive rooted
        /// path, without asking the server. The result is always Ok, even when null is returned.
        /// </summary>
        public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);

            OneDriveFolderEntryInfo folderEntry = client.Folders.FirstOrDefault(f => f.FullName.Equals(pathRooted));

            result = AppOrCloudInitializationResult.Ok;
            if (folderEntry == null)
                return null;

            // The cast relies on the entry's Id containing "folder", the test that makes
            // ConvertFolderEntryToCloudEntry build a CloudDirectory.
            return (CloudDirectory)ConvertFolderEntryToCloudEntry(folderEntry);
        }

        public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);

            OneDriveFolderEntryInfo folderEntry = client.Folders.FirstOrDefault(f => f.FullName.Equals(pathRooted));
            // Creates the folder only when absent; when that fails, null is returned with
            // CreateFolder's result.
            if (folderEntry == null)
            {
                folderEntry = client.CreateFolder(pathRooted, out result);
                if (folderEntry == null)
                    return null;
            }

            result = AppOrCloudInitializationResult.Ok;

            return (CloudDirectory)ConvertFolderEntryToCloudEntry(folderEntry);
        }

        /// <summary>
        /// Expects a rooted path: "/CloudClipboard/docs/a.txt" gives the folder
        /// "/CloudClipboard/docs", with backslashes from Path.GetDirectoryName turned into slashes.
        /// </summary>
        protected bool UploadFileInternal(string path, Stream file, DateTime? modifiedDate, out AppOrCloudInitializationResult result)
        {
            // path - correct path where to store the existing file.
            var folder = Path.GetDirectoryName(path).Replace("\\", "/");
            folder = folder.TrimEnd('/');
            var fileName = Path.GetFileName(path);
            var folderId = string.Empty;
            // For "/", the parent id of the first entry in client.Folders is used as the target
            // folder id.
            if (folder == "/")
                folderId = client.Folders[0].ParentId;
            else
            {
                var folderToUpload = client.Folders.FirstOrDefault(f => f.FullName.Equals(folder));

                if (folderToUpload == null)
                {
                    // A missing target folder is created first; if that fails, false is returned
                    // with CreateFolder's result.
                    folderToUpload = client.CreateFolder(folder, out result);
                    if (folderToUpload == null)
                        return false;

                    folderId = folderToUpload.Id;
                }
                else
                    folderId = folderToUpload.Id;
            }

            bool uploadResult = client.UploadFile(folderId, path, modifiedDate, file, out result);
            // The modified date is sent with the upload and then applied again by id, which needs
            // a metadata lookup after the upload; when the lookup or the update fails, the upload
            // reports that failure.
            if (uploadResult && modifiedDate.HasValue)
            {
                var fileEntry = GetFileSystemEntryInternal(path, out result);
                if (fileEntry == null)
                    return false;
                uploadResult = client.UpdateFileModifiedDate(fileEntry.Id, modifiedDate, out result);
            }

            return uploadResult;
        }

        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);
            // When the upload fails, quota info is not refreshed.
            if (!UploadFileInternal(pathRooted, file, modifiedDate, out result))
                return false;

            AppOrCloudInitializationResult refreshResult;
            // The refresh result is ignored, so true is returned even when the quota query fails.
            RefreshCloudSpaceInfo(out refreshResult);

            return true;
        }

        protected Stream DownloadFileInternal(string path, out AppOrCloudInitializationResult result)
        {
            // An exact, case-sensitive match against the cached listing; a miss gives
            // InternalError without a server call.
            var fileEntry = AllFiles.FirstOrDefault(x => path.Equals(x.FullName));
            if (fileEntry == null)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }

            return client.DownloadFile(fileEntry.Id, out result);
        }

        public Stream DownloadFile(string path, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);
            return DownloadFileInternal(pathRooted, out result);
        }

        /// <summary>
        /// Example: "docs/a.txt" becomes "/CloudClipboard/docs/a.txt". "/" becomes
        /// "/CloudClipboard//", then "/CloudClipboard/" after the replace, then "/CloudClipboard"
        /// after the trim.
        /// </summary>
        string GetRootedPath(string path)
        {
            if (path.StartsWith(SkyDriveCloud.RootFolder)) return path;
            return (SkyDriveCloud.RootFolder + "/" + path).Replace("//", "/").TrimEnd('/');
        }

        public CloudFileSystemEntry GetFileSystemEntryInternal(string path, out AppOrCloudInitializationResult result)
        {
            // The last part of the path is the name looked up, with or without an extension; the
            // path before it is its folder.
            string remoteDirPathCloudRooted, fileName;
            path.ExtractPathElements(out remoteDirPathCloudRooted, out fileName);

            // A folder known in client.Folders is used first. Otherwise it is fetched with
            // client.GetFolder, except for "/", which takes the parent id of the first known
            // folder.
            var folderFound = client.Folders.Where(f => f.FullName.Equals(remoteDirPathCloudRooted)).FirstOrDefault();

            string folderId = string.Empty;
            if (folderFound == null)
            {
                if (remoteDirPathCloudRooted != "/")
                {
                    folderFound = client.GetFolder(remoteDirPathCloudRooted, out result);
                    if (folderFound == null)
                        return null;

                    folderId = folderFound.Id;
                }
                else
                    folderId = client.Folders[0].ParentId;
            }
            else
                folderId = folderFound.Id;

            // Metadata is looked up by folder id and name; a null result is passed on with its
            // result value.
            var file = client.GetFolderEntryMetadata(folderId, fileName, out result);
            if (file == null)
                return null;

            // The name passed in, not the one in the metadata, becomes the entry's name.
            return ConvertFile(file, fileName);
        }

        public CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);
            return GetFileSystemEntryInternal(pathRooted, out result);
        }

        /// <summary>
        /// AllDirectories ignores path: it lists everything through ListAll, optionally limited by
        /// filterOnlyPaths, replaces the cache and builds parentless entries. Otherwise only the
        /// direct children of the folder at path are returned, each attached to that folder's
        /// converted entry.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntriesInternal(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result,
            IEnumerable<string> filterOnlyPaths = null)
        {
            var entries = new List<CloudFileSystemEntry>();

            IEnumerable<OneDriveFolderEntryInfo> foldersOrfiles = null;

            CloudDirectoryEntry rootEntry = null;
            if (searchOption == CloudSearchOption.AllDirectories)
            {
                foldersOrfiles = AllFiles = client.ListAll(out result, filterOnlyPaths);
                if (result != AppOrCloudInitializationResult.Ok)
                    return null;
            }
            else
            {
                var folder = client.GetFolder(path, out result);
                // A folder that is missing, or whose lookup failed, gives null with that result.
                if (folder == null)
                    return null;
                // The converted folder acts only as the parent that collects children; it is not
                // itself in the returned list.
                rootEntry = (CloudDirectoryEntry)ConvertFolderEntryToCloudEntry(folder);

                if (result != AppOrCloudInitializationResult.Ok)
                    return null;

                var items = client.GetFolderChildren(folder.Id, out result);
                if (result != AppOrCloudInitializationResult.Ok)
                    return null;

                var convertedChildren = new List<OneDriveFolderEntryInfo>();
                foreach (var child in items.Children)
                {
                    // Each child's metadata is turned into a folder entry with the looked-up
                    // folder as its parent.
                    var entry = SkyDrive.CreateFolderEntryFromMetadata(child, folder);
                    convertedChildren.Add(entry);
                }

                foldersOrfiles = convertedChildren;
            }

            foreach (var entry in foldersOrfiles)
            {
                entries.Add(ConvertFolderEntryToCloudEntry(entry, rootEntry));
            }

            return entries;
        }

        /// <summary>
        /// The kind is chosen by whether Id contains "folder", and LastModified is parsed and
        /// shifted to local time. Example: FullName "/CloudClipboard/docs/a.txt" gives
        /// ExactFullPath "/docs/a.txt", since the 15-character root is cut off; other paths are
        /// kept as they are.
        /// </summary>
        protected CloudFileSystemEntry ConvertFolderEntryToCloudEntry(OneDriveFolderEntryInfo folderEntry, CloudDirectoryEntry cloudParent = null, bool preventAddingEntryToParentChildren = false)
        {
            if (folderEntry == null)
                throw new ArgumentNullException("folderEntry");

            CloudFileSystemEntry cloudEntry = null;
            var utc = Convert.ToDateTime(folderEntry.LastModified);
            var mdate = utc.ToLocalTime();
            if (folderEntry.Id.Contains("folder"))
            {
                cloudEntry = new CloudDirectory(
                        folderEntry.Id,
                        folderEntry.Name,
                        folderEntry.Size,
                        mdate, cloudParent);
            }
            else
            {
                cloudEntry = new CloudFile(folderEntry.Id,
                    folderEntry.Name,
                    folderEntry.Size,
                    mdate, cloudParent);
            }

            // Applied to both kinds, so directories get the exact paths as well.
            var cloudFile = (CloudFile)cloudEntry;
            var exactFullPathCloudRooted = folderEntry.FullName;
            cloudFile.ExactFullPath = 
                exactFullPathCloudRooted.StartsWith(SkyDriveCloud.RootFolder.TrimEnd(new[] { '/' }), StringComparison.OrdinalIgnoreCase) 
                ? exactFullPathCloudRooted.Substring(SkyDriveCloud.RootFolder.Length).IncludeLeadingSlash() 
                : exactFullPathCloudRooted;

            cloudFile.ExactFullPathCloudRooted = exactFullPathCloudRooted;
            cloudEntry.ParentId = folderEntry.ParentId;

            // add child to parent's children
            if (cloudParent != null && !preventAddingEntryToParentChildren)
                if (!cloudParent.Children.Any(c => c.Id == cloudEntry.Id))
                    cloudParent.Children = cloudParent.Children.Concat(Enumerable.Repeat(cloudEntry, 1)).ToArray();


            return cloudEntry;
        }

        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result,
            IEnumerable<string> filterOnlyPaths = null)
        {
            var pathRooted = GetRootedPath(path);
            return GetFileSystemEntriesInternal(pathRooted, searchOption, out result, filterOnlyPaths);
        }

        /// <summary>
        /// The date comes from the description text when it parses as a date, else from
        /// client_updated_time. Neither is shifted to local time, unlike folder dates.
        /// </summary>
        CloudFileSystemEntry ConvertFile(OneDriveFolderEntryMetadata file, string name)
        {
            if (file == null)
                return null;

            DateTime mdatePure;
            if(!DateTime.TryParse(file.description, out mdatePure))
                mdatePure = Convert.ToDateTime(file.client_updated_time);
            return new CloudFile(
                file.id,
                name,
                file.size,
                mdatePure,
                ConvertDirectory(FindFolderCore(file.parent_id)));
        }

        OneDriveFolderEntryInfo FindFolderCore(string id)
        {
            // A null id or an id not in client.Folders gives null.
            return client.Folders.FirstOrDefault(f => f.Id == id);
        }

        /// <summary>
        /// Builds the parent chain recursively until a parent is not in client.Folders. It uses
        /// FullName as the directory name, where ConvertFolderEntryToCloudEntry uses Name.
        /// </summary>
        CloudDirectory ConvertDirectory(OneDriveFolderEntryInfo folder)
        {
            OneDriveFolderEntryInfo parent = folder.ParentId != null ? FindFolderCore(folder.ParentId) : null;

            CloudDirectory parentDir = parent == null ? null : ConvertDirectory(parent);

            return new CloudDirectory(
                folder.Id,
                folder.FullName,
                folder.Size,
                Convert.ToDateTime(folder.LastModified).ToLocalTime(),
                parentDir);
        }

        void RefreshCloudSpaceInfo(out AppOrCloudInitializationResult result)
        {
            // A failed query returns no info, and the previous value is kept.
            var cloudSpaceInfo = client.GetCloudSpaceInfo(out result);
            if (cloudSpaceInfo != null)
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    _cloudSpaceInfo = cloudSpaceInfo;
                }
            }
        }

        public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            var pathRooted = GetRootedPath(path);
            // A path is looked up as a file first, then as a folder; when neither exists, nothing
            // is deleted. A failed file lookup keeps its result.
            var entry = GetFileSystemEntryInternal(pathRooted, out result);
            if (entry == null && result == AppOrCloudInitializationResult.Ok)
                entry = GetFolder(pathRooted, out result);

            if (entry == null)
                return;

            // Deletes by the found entry's Id, and the delete's result replaces the lookup's
            // result.
            client.DeleteFileSystemEntry(entry.Id, out result);
        }

        /// <summary>
        /// Reports access without any network check.
        /// </summary>
        public bool CheckCloudAccessable()
        {
            return true;
        }
    }
}
