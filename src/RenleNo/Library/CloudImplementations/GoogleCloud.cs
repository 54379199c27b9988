/*
 * Implements the Cloud contract on top of the Google Drive v2 REST API. Every public path is first
 * forced under the fixed ROOT prefix, then resolved by walking from the Drive "root" folder down,
 * one listing request per path segment. Uploads run in order: create a metadata record for a new
 * file, PUT the content, then optionally patch the modified date; a newly created record is
 * deleted again if a later step throws. Each HTTP helper tries once with the current token and, if
 * that fails, asks refreshTokenFunc for a new token and retries once. ListChanges keeps a change
 * cursor, a per-file change map and an entry cache under one lock, while the quota snapshot is
 * cached under a separate lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Linq;
using RenleNo.Library.CloudImplementations.GoogleDrive;
using RenleNo.Utils;
using System.Web;
using System.Threading;
using Newtonsoft.Json;
using BLTypes = RenleNo.BLTypes;
using Utils = RenleNo.Utils.Web;

namespace RenleNo.Library.CloudImplementations
{
    public class GoogleCloud : Cloud
    {
        /// <summary>
        /// Drive's alias for the user's top-level "My Drive" folder; InternalGetFolder starts every
        /// path walk here, and CreateFolder and UploadFileMetadata fall back to it when a parent
        /// has no id.
        /// </summary>
        public const string RootFolderId = "root";

        private RenleNo.Storage.TokenManager _tokenManager;
        private CloudHelper _cloudHelper;
        private ILog _logger;

        /// <summary>
        /// Partial-response field mask for the files list call. It must keep nextPageToken, because
        /// ListFilesInternal stops paging when that value comes back null; the items fields listed
        /// are the ones the parser and entry conversion read.
        /// </summary>
        private const string LIST_FILES_QUERY_FIELDS = "etag,items(createdDate,description,etag,explicitlyTrashed,fileExtension,fileSize,id,kind,labels,md5Checksum,mimeType,modifiedByMeDate,modifiedDate,originalFilename,parents(id,isRoot,kind),title,downloadUrl,properties(etag,key,value,visibility)),kind,nextPageToken";
        public const string MIMETYPE_FOLDER = "application/vnd.google-apps.folder";
        /// <summary>
        /// Prefix every app path is forced under by FixRoot. KeepAppOwnFilesAndFoldersOnly also
        /// uses it as the filter, and UploadFileMetadata stores it as a private file property.
        /// </summary>
        private const string ROOT = "/CloudClipboard/";
        private const string API_URL = "https://www.googleapis.com/drive/v2";
        private const string API_ABOUT_QUERY = "/about";
        /// <summary>
        /// The {0} placeholder takes the file id; uploadType=media sends the request body as the
        /// raw file content, so the metadata record must already exist when this URL is used.
        /// </summary>
        private const string UPLOAD_URL = "https://www.googleapis.com/upload/drive/v2/files/{0}?uploadType=media";

        private Nullable<DateTime> _maxCloudFileModifiedDateUTC = null;
        private string _appRootFolderId = null;
        /// <summary>
        /// Change cursor sent as startChangeId. It is null until the first changes page is read,
        /// and from then on it holds the largest change id the server last reported.
        /// </summary>
        private long? _lastChangeId = null;
        /// <summary>
        /// Latest non-deleted change per file id, accumulated across ListChanges calls and returned
        /// by it as this same instance; entries are removed when a later change reports the file
        /// deleted, trashed or parentless.
        /// </summary>
        private readonly Dictionary<string, GoogleDriveChangeDTO> _changes = new Dictionary<string, GoogleDriveChangeDTO>();
        /// <summary>
        /// Guards _changes, _cloudEntriesCache and _lastChangeId while a changes pass reads pages
        /// and applies them.
        /// </summary>
        private readonly object _listChangesLocker = new object();
        /// <summary>
        /// Entries keyed by Drive file id. ListChanges is the only code that fills it or edits
        /// names, sizes, parent links and children in place.
        /// </summary>
        private readonly Dictionary<string, CloudFileSystemEntry> _cloudEntriesCache = new Dictionary<string, CloudFileSystemEntry>();

        readonly RenleNo.Utils.Web.Web web;
        readonly GoogleCloudResponseParser responseParser;
        /// <summary>
        /// Replaced by the Web* helpers whenever a token refresh succeeds; when the refresh yields
        /// no token the previous token is put back.
        /// </summary>
        GoogleToken token;
        /// <summary>
        /// Called with the current token, the token manager and a null form position; its wrapper
        /// carries either a new token or the result code to report when no usable GoogleToken comes
        /// back.
        /// </summary>
        readonly Func<TokenBase, RenleNo.Storage.TokenManager, FormPosition, TokenWrapper> refreshTokenFunc;
        /// <summary>
        /// Last successfully read quota snapshot; null until a refresh succeeds, and only replaced
        /// (never cleared) by RefreshCloudSpaceInfo.
        /// </summary>
        protected BLTypes.CloudSpaceInfo _cloudSpaceInfo;
        protected readonly object _cloudSpaceInfoLockObject = new object();

        public GoogleCloud(RenleNo.Utils.Web.Web web,
                           GoogleCloudResponseParser responseParser, GoogleToken token,
                           RenleNo.Storage.TokenManager tokenManager, ILog logger,
                           Func<TokenBase, RenleNo.Storage.TokenManager, FormPosition, TokenWrapper> refreshTokenFunc
            )
        {
            _logger = logger;

            this.web = web;
            this.responseParser = responseParser;
            this.token = token;
            this._tokenManager = tokenManager;
            this.refreshTokenFunc = refreshTokenFunc;
            // The helper gets this instance; GetChildrenRecursively uses it to prune folders that
            // lie outside the requested paths.
            this._cloudHelper = new CloudHelper(this);

            AppOrCloudInitializationResult result;
            // Construction therefore performs an /about request; its result is discarded, and a
            // failure just leaves CloudSpaceInfo null.
            RefreshCloudSpaceInfo(out result);
        }

        public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            path = FixRoot(path);
            // A missing folder comes back as null with result Ok, while a failed request comes
            // back as null with the failure code.
            return InternalGetFolder(path, out result);
        }

        public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            path = FixRoot(path);
            // Creates every missing folder along the path, parent first; see
            // InternalEnsureFolderExists.
            return InternalEnsureFolderExists(path, out result);
        }

        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // FixRoot leaves an already prefixed path unchanged, so InternalGetFileSystemEntry
            // applying it again does no harm.
            path = FixRoot(path);

            AppOrCloudInitializationResult internalGetEntryResult;
            // A null entry with an Ok result means the file simply does not exist yet and will be
            // created; a null entry with any other result is a lookup failure and aborts.
            CloudFileSystemEntry existingEntry = InternalGetFileSystemEntry(path, out internalGetEntryResult);
            if (existingEntry == null && internalGetEntryResult != AppOrCloudInitializationResult.Ok)
            {
                result = internalGetEntryResult;
                return false;
            }

            string folderPath, fileName;
            Extensions.ExtractPathElements(path, out folderPath, out fileName);

            AppOrCloudInitializationResult internalEnsureFolderExistsResult;
            AppOrCloudInitializationResult internalGetFolderResult;
            CloudDirectoryEntry parentFolder;
            // Only a new file may need its folder chain created; an existing file's folder must
            // already be there, so a plain lookup is enough.
            if (existingEntry == null)
            {
                parentFolder = InternalEnsureFolderExists(folderPath, out internalEnsureFolderExistsResult);
                if (parentFolder == null)
                {
                    result = internalEnsureFolderExistsResult;
                    return false;
                }
            }
            else
            {
                parentFolder = InternalGetFolder(folderPath, out internalGetFolderResult);
                if (parentFolder == null)
                {
                    result = internalGetFolderResult;
                    return false;
                }
            }

            AppOrCloudInitializationResult uploadMetadataResult;
            string fileId;
            if (existingEntry == null )
            {
                // Drive needs a file record first: this POST returns the new id that the content
                // upload then targets.
                fileId = UploadFileMetadata(parentFolder, fileName, modifiedDate, out uploadMetadataResult);
                if (fileId == null)
                {
                    result = uploadMetadataResult;
                    return false;
                }
            }
            else
            {
                // Overwrites replace the content of the existing record in place, so the id and
                // parent links stay the same.
                fileId = existingEntry.Id;
                if (fileId == null)
                {
                    result = AppOrCloudInitializationResult.InternalError;
                    return false;
                }
            }

            bool uploadSucceeded = false;
            // Preset so that any exception thrown before a step assigns result still reports an
            // internal error.
            result = AppOrCloudInitializationResult.InternalError;
            try
            {
                AppOrCloudInitializationResult authReauthResult;
                // On failure result keeps WebPut's code (for example CancelRequested), because the
                // throw below goes straight to the catch without changing it.
                uploadSucceeded = WebPut(fileId, file, cancellation, out authReauthResult);
                result = authReauthResult;
                if (!uploadSucceeded)
                {
                    throw new Exception("Failed to upload the file content.");
                }

                if (modifiedDate.HasValue)
                {
                    // When the date patch fails, result carries that call's failure code even
                    // though the content upload itself went through.
                    if (!UpdateFileModifiedDate(fileId, modifiedDate.Value, out result))
                    {
                        throw new Exception("Failed to update file modified date.");
                    }
                }

                AppOrCloudInitializationResult refreshSpaceResult;
                // Refreshes the cached quota after the content has changed; a failure here is
                // ignored and does not affect the upload result.
                RefreshCloudSpaceInfo(out refreshSpaceResult);
            }
            catch (Exception) // if something goes wrong, remove the metadata from cloud
            {
                // Only a record created by this call is deleted again, by id, so a failed upload
                // leaves no empty file behind; an existing file keeps its record even if its new
                // content may not have gone through.
                uploadSucceeded = false;
                if (existingEntry == null)
                {
                    AppOrCloudInitializationResult deleteEntryResult;
                    DeleteFileByIdCore(fileId, out deleteEntryResult);
                }
            }

            return uploadSucceeded;
        }

        public Stream DownloadFile(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Folder and file lookups are split because a missing folder must be told apart from a
            // failed request before deciding to throw.
            path = FixRoot(path);
            string folderPath, fileName;
            Extensions.ExtractPathElements(path, out folderPath, out fileName);

            AppOrCloudInitializationResult internalGetFolderResult;
            CloudDirectoryEntry folder = InternalGetFolder(folderPath, out internalGetFolderResult);
            if (folder == null)
            {
                if (internalGetFolderResult != AppOrCloudInitializationResult.Ok)
                {
                    result = internalGetFolderResult;
                    return null;
                }

                // The folder lookup succeeded but the folder does not exist, so this is a plain
                // "not found" rather than a transport error.
                throw new FileNotFoundException(path);
            }

            // The file name is matched case-insensitively here, unlike InternalGetFileSystemEntry,
            // which uses ordinal comparison.
            CloudFileSystemEntry entry = GetChildByName(folder, fileName);
            if (entry == null)
            {
                throw new FileNotFoundException(path);
            }

            AppOrCloudInitializationResult getFileResult;
            // Two requests follow: one for the metadata to get the download URL, then one for the
            // content.
            byte[] data = GetFileDataById(entry.Id, out getFileResult);
            if (data == null)
            {
                result = getFileResult;
                return null;
            }

            result = AppOrCloudInitializationResult.Ok;
            // The whole file is already in memory at this point; the stream only wraps that
            // buffer.
            return new MemoryStream(data);
        }

        public CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            path = FixRoot(path);
            return InternalGetFileSystemEntry(path, out result);
        }

        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            path = FixRoot(path);

            CloudDirectoryEntry folder = InternalGetFolder(path, out result);
            if (folder == null)
            {
                return null;
            }

            // TopDirectoryOnly returns just the immediate children; any other option walks all
            // subfolders, optionally pruned to filterOnlyPaths.
            return searchOption == CloudSearchOption.TopDirectoryOnly
                ? GetChildren(folder, out result)
                : GetChildrenRecursively(folder, out result, filterOnlyPaths);
        }

        public BLTypes.CloudSpaceInfo CloudSpaceInfo
        {
            get
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    // Returns a fresh object built from the cached values rather than the cached
                    // instance, so callers never share state with later refreshes; null before the
                    // first successful refresh.
                    return _cloudSpaceInfo != null ?
                        new BLTypes.CloudSpaceInfo(_cloudSpaceInfo.QuotaBytesUsed, _cloudSpaceInfo.QuotaBytesTotal) :
                        null;
                }
            }
        }

        public string CloudURL
        {
            get { return "https://drive.google.com"; }
        }

        IDictionary<string, string> GetHeaders(string contentType = null, IDictionary<string, string> additionalHeaders = null)
        {
            // A null result is the cue for every Web* helper to skip the first attempt and go
            // straight to a token refresh.
            if (token == null) {
                return null;
            }

            // Caller headers are copied first, and the fixed entries are then added with Add,
            // which throws on a duplicate key, so additionalHeaders must not already contain
            // Authorization, Accept-Encoding or User-Agent.
            var headers = new Dictionary<string, string>(additionalHeaders ?? new Dictionary<string, string>())
            {
                { "Authorization", "Bearer " + token.AccessToken },
                { "Accept-Encoding", "gzip" },
                { "User-Agent", "RenleNo (gzip)" }
            };

            // Content-Type is likewise added with Add, so additionalHeaders must not contain it
            // either when contentType is given.
            if (!string.IsNullOrEmpty(contentType))
                headers.Add("Content-Type", contentType);

            return headers;
        }

        private static string FixRoot(string path)
        {
            // The result always starts with ROOT, so calling this again on its own output changes
            // nothing.
            if (path.StartsWith(ROOT))
            {
                return path;
            }

            // Dropping one leading slash avoids a double slash: "/a/b.txt" and "a/b.txt" both
            // become ROOT + "a/b.txt".
            if (path.StartsWith("/"))
            {
                path = path.Substring(1);
            }

            return ROOT + path;
        }

        CloudFileSystemEntry InternalGetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            string name;
            path = FixRoot(path);

            string folderPath;
            // For a path ending in a name, name is the last element; when name is empty the path
            // denotes a folder and the folder itself is returned below.
            Extensions.ExtractPathElements(path, out folderPath, out name);

            CloudDirectoryEntry folder = InternalGetFolder(folderPath, out result);
            if (folder == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(name))
            {
                // The name match here is ordinal and case-sensitive, and folder.Children was just
                // filled by InternalGetFolder, so no further request is made.
                return folder.Children
                             .FirstOrDefault(it => string.CompareOrdinal(name, it.Name) == 0);
            }

            return folder;
        }

        CloudDirectoryEntry InternalGetFolder(string path, out AppOrCloudInitializationResult result)
        {
            // A fresh root entry is built on every call, so no folder listing is reused between
            // calls; each lookup re-lists the root and every folder on the path.
            CloudDirectoryEntry localRoot = new CloudDirectory(RootFolderId, "", -1, null, null);

            AppOrCloudInitializationResult internalGetChildrenResult;
            localRoot.Children = GetChildren(localRoot, out internalGetChildrenResult);
            if (localRoot.Children == null)
            {
                result = internalGetChildrenResult;
                return null;
            }

            // Each segment costs one listing request. For segments [A, B]: list root, find A, list
            // A, find B, list B, and return B with its Children filled.
            IEnumerable<string> folderParts = Extensions.GetFolderParts(path);
            foreach (var folderName in folderParts)
            {
                localRoot = GetSubfolderByName(localRoot, folderName);
                if (localRoot == null)
                {
                    // Ok with null tells callers the path is absent rather than unreachable;
                    // InternalEnsureFolderExists and DownloadFile branch on exactly this.
                    result = AppOrCloudInitializationResult.Ok; // good so far
                    return null;
                }

                localRoot.Children = GetChildren(localRoot, out internalGetChildrenResult);
                if (localRoot.Children == null)
                {
                    result = internalGetChildrenResult;
                    return null;
                }
            }

            result = AppOrCloudInitializationResult.Ok;
            return localRoot;
        }

        CloudDirectoryEntry InternalEnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            // Fast path: when the folder already exists nothing is created.
            CloudDirectoryEntry folder = InternalGetFolder(path, out result);
            if (folder != null)
            {
                return folder;
            }

            // A failed lookup must not turn into folder creation, so only the "absent" case (null
            // with Ok) goes on.
            if (result != AppOrCloudInitializationResult.Ok)
            {
                return null;
            }

            string parentDir, dirName;
            Extensions.ExtractPathElements(path, out parentDir, out dirName);

            // Recurses up the path until an existing ancestor is found, then each level returns
            // and creates its own folder on the way back down, parent before child.
            CloudDirectoryEntry parent = InternalEnsureFolderExists(parentDir, out result);
            if (parent == null)
            {
                return null;
            }

            return CreateFolder(parent, dirName, out result);
        }

        private static CloudDirectoryEntry GetSubfolderByName(CloudDirectoryEntry folder, string name)
        {
            // Only directories qualify, and matching ignores case; when several children share a
            // name, the first in listing order is used.
            return folder.Children.OfType<CloudDirectoryEntry>()
                                  .FirstOrDefault(it => string.Compare(it.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        private static CloudFileSystemEntry GetChildByName(CloudDirectoryEntry folder, string name)
        {
            return folder.Children
                         .FirstOrDefault(it => string.Compare(it.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public Dictionary<string, CloudFileSystemEntry> ListAllFiles(out AppOrCloudInitializationResult result)
        {
            try
            {
                string query = "trashed = false";
                // One unfiltered query returns every non-trashed file the token can see, not just
                // the app's; the ROOT filter is applied after the graph is built.
                var rootFilesMap = ListFilesInternal(query, out result);
                if (result != AppOrCloudInitializationResult.Ok)
                {
                    return null;
                }
              
                var cloudEntriesMap = CreateCloudEntriesGraphFromFilesListMap(rootFilesMap);
                // Filtering needs the parent links made by the graph step, because the full
                // cloud-rooted name is derived from them.
                KeepAppOwnFilesAndFoldersOnly(cloudEntriesMap);
                return cloudEntriesMap;
            }
            catch (Exception)
            {
                // Any exception from graph building or filtering is reported as an internal error
                // with no partial map.
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        protected Dictionary<string, GoogleDriveFileDTO> ListFilesInternal(string query, out AppOrCloudInitializationResult result)
        {
            try
            {
                // canLoop forces the first request; after that the loop runs only while the
                // previous response carried a next page token.
                string pageToken = null;
                bool canLoop = true;
                var rootFilesMap = new Dictionary<string, GoogleDriveFileDTO>();

                while (pageToken != null || canLoop)
                {
                    canLoop = false;

                    var parameters = new Dictionary<string, string>{
                        { "q"          , query },
                        { "fields"     , LIST_FILES_QUERY_FIELDS },
                        { "maxResults" , "999" /* max value is 1000 */ }
                    };

                    if (!string.IsNullOrEmpty(pageToken))
                    {
                        parameters["pageToken"] = pageToken;
                    }

                    _logger.Log("GoogleCloud.ListFiles: Listing files for query={0} and pageToken={1}", query, pageToken);
                    var response = WebGetString("https://www.googleapis.com/drive/v2/files",
                                                 GetQuery(parameters),
                                                 out result);
                    if (response == null)
                    {
                        _logger.Log("GoogleCloud.ListFiles: Failed to list files.");
                        return null;
                    }

                    _logger.Log("GoogleCloud.ListFiles: Files was listed successfully. Parsing the response into object graph...");
                    var filesListResponse = responseParser.ParseFilesList(response);
                    foreach (var file in filesListResponse.Items)
                    {
                        // Keyed by id, so a file that shows up on two pages is kept once, with the
                        // later copy winning.
                        rootFilesMap[file.Id] = file;
                    }
                    _logger.Log("GoogleCloud.ListFiles: Changes object graph has been created from the response successfully.");

                    pageToken = filesListResponse.NextPageToken;
                }

                // Reached only after a response with no next page token; a failure on any page
                // returns null, and all pages read so far are discarded.
                result = AppOrCloudInitializationResult.Ok;
                return rootFilesMap;
            }
            catch (Exception ex)
            {
                _logger.Log("GoogleCloud.ListFiles: an error is occurred.");
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        protected Dictionary<string, CloudFileSystemEntry> CreateCloudEntriesGraphFromFilesListMap(Dictionary<string, GoogleDriveFileDTO> filesMap)
        {
            // Built in a single pass over the map, whose order is arbitrary, so a child can be met
            // before its parent.
            var entriesMap = new Dictionary<string, CloudFileSystemEntry>();
            // Holds entries whose parent entry was not yet built when they were converted; each
            // newly built directory claims its children from this list.
            var entriesWithParentsNOTYetInBuilt = new LinkedList<CloudFileSystemEntry>();

            foreach (var fileId in filesMap.Keys)
            {
                GoogleDriveFileDTO file = filesMap[fileId];
                // Only the first parent reference is used, so a file with several parents is
                // placed under one of them only.
                var parentReference = file.Parents != null ? file.Parents.FirstOrDefault() : null;
                CloudFileSystemEntry newEntry = null;
                CloudDirectoryEntry parentEntry = null;

                if (parentReference != null)
                {
                    if (entriesMap.ContainsKey(parentReference.Id))
                    {
                        parentEntry = (CloudDirectoryEntry)entriesMap[parentReference.Id];
                    }
                }

                // The conversion does not append to parentEntry.Children; the append below does,
                // once.
                newEntry = ConvertGoogleDriveFileToCloudFileSystemEntry(file, parentEntry, preventAddEntryToParentChildren: true);
                // Every file gets an entry in the map, whether or not a parent entry is ever found
                // for it.
                entriesMap[fileId] = newEntry;

                // Optimization for embedding the child to its parent child table immediatelly
                if (parentEntry != null && parentEntry.Children != null)
                {
                    // Children is replaced by a new array containing the old children plus this
                    // entry, instead of being appended to in place.
                    parentEntry.Children = parentEntry.Children.Concat(Enumerable.Repeat(newEntry, 1)).ToArray();
                }

                #region Try to link parent' and child' CloudFileSystemEntries if some of them has been created before the current one (optimization)
                // Example: if file F (parent D) was seen before D, F sits in the queue; when D is
                // built here, F gets D as its Parent, is appended to D.Children and leaves the
                // queue.
                if (newEntry is CloudDirectoryEntry)
                {
                    var currentDirEntry = (CloudDirectoryEntry)newEntry;
                    var currentDirEntryNode = entriesWithParentsNOTYetInBuilt.First;
                    while (currentDirEntryNode != null)
                    {
                        var nextDirEntryNode = currentDirEntryNode.Next; // could get invalidated. Store the reference in advance.

                        var entry = currentDirEntryNode.Value;
                        // Every queued entry came from filesMap, so looking it up by its id always
                        // succeeds.
                        var queuedFile = filesMap[entry.Id];
                        var queuedParentReference = queuedFile.Parents != null ? queuedFile.Parents.FirstOrDefault() : null;
                        if (queuedParentReference != null && queuedParentReference.Id == newEntry.Id)
                        {
                            entry.Parent = currentDirEntry;
                            currentDirEntry.Children = currentDirEntry.Children.Concat(Enumerable.Repeat(entry, 1)).ToArray();

                            entriesWithParentsNOTYetInBuilt.Remove(currentDirEntryNode);
                        }

                        currentDirEntryNode = nextDirEntryNode;
                    }
                }
                #endregion                

                if (parentEntry == null)
                {
                    // Entries whose parent never appears (for example top-level items whose parent
                    // is the unlisted Drive root) stay queued and are simply kept in the map
                    // without a parent entry.
                    entriesWithParentsNOTYetInBuilt.AddLast(newEntry);
                }
            }

            return entriesMap;
        }

        protected void KeepAppOwnFilesAndFoldersOnly(Dictionary<string, CloudFileSystemEntry> filesMap)
        {
            // The keys are copied to an array first, because removing from a Dictionary while
            // enumerating its keys throws.
            var keys = filesMap.Keys.ToArray();
            foreach (string key in keys)
            {
                CloudFileSystemEntry entry = filesMap[key];
                // The prefix test ignores case, so a differently cased app folder name still
                // counts as the app's own.
                if (!entry.GetFullNameCloudRooted().StartsWith(ROOT, StringComparison.OrdinalIgnoreCase))
                {
                    filesMap.Remove(key);
                }
            }
        }

        public Dictionary<string, GoogleDriveChangeDTO> ListChanges(out AppOrCloudInitializationResult result)
        {
            try
            {
                result = AppOrCloudInitializationResult.Ok;
                // Keyed by file id, so when a file changes several times during one pass, only its
                // last change in page order is applied.
                var tempChanges = new Dictionary<string, GoogleDriveChangeDTO>();
                HashSet<GoogleDriveChangeDTO> tempChangesHashSet = new HashSet<GoogleDriveChangeDTO>();

                // The same lock also serializes concurrent ListChanges calls, so two passes never
                // advance the cursor or edit the cache at the same time.
                lock (_listChangesLocker)
                {
                    // Load changes in temp dictionary.
                    string pageToken = null;
                    bool canLoop = true;
                    bool canReloadChanges = false;
                    // Keeps going while there is a next page, or while the last page showed the
                    // cursor still moving.
                    while (canReloadChanges || (canLoop || !string.IsNullOrEmpty(pageToken)))
                    {
                        canLoop = false;

                        // Captured per page, so the comparison after the call shows whether this
                        // page moved the cursor.
                        long? lastChangeIdBeforePage = this._lastChangeId;
                        // Any page may move _lastChangeId, so a later page is requested with the
                        // updated startChangeId as well as its page token.
                        pageToken = ListChangesPerPage(tempChangesHashSet, tempChanges, pageToken, out result);

                        // Received paged data. There is new page, so restart the changes.
                        canReloadChanges = pageToken == null &&
                                            (lastChangeIdBeforePage.HasValue && lastChangeIdBeforePage != this._lastChangeId);

                        // The break sits after the cursor check, so a failed page leaves result at
                        // its failure code. Execution still goes on to apply what was collected,
                        // and the method returns that failure code.
                        if (result != AppOrCloudInitializationResult.Ok)
                        {
                            // Without this break a failed page would return a null token and, with
                            // no cursor move, end the loop anyway; the break also stops any
                            // pending reload.
                            break;
                        }
                    }

                    // Directories whose parent was not in the cache when they were added; a folder
                    // created later in this pass can still claim them, as in the files graph
                    // build.
                    var parentsTemp = new LinkedList<CloudDirectoryEntry>();

                    // Changes are applied in dictionary order, so a child may be handled before
                    // its parent.
                    foreach (string changedFileId in tempChanges.Keys)
                    {
                        GoogleDriveChangeDTO change = tempChanges[changedFileId];
                        GoogleDriveFileDTO changedFile = change.File;
                        GoogleDriveParentReferenceDTO changedParent = null;
                        if (changedFile != null && changedFile.Parents != null)
                        {
                            changedParent = changedFile.Parents.FirstOrDefault();
                        }

                        #region Removed entity
                        // A change without parents counts as a removal, which also keeps
                        // changedFile from being read below when it is null: if Deleted is false
                        // and a parent was found, the file is present.
                        bool isItemDeleted = change.Deleted || changedParent == null || changedFile.Labels.Trashed;
                        if (isItemDeleted)
                        {
                            // Removed files also leave the returned change map, so callers see
                            // only items that still exist.
                            _changes.Remove(changedFileId);
                            // Only entries already in the cache need unlinking; a deletion for an
                            // unknown id changes nothing else.
                            if (this._cloudEntriesCache.ContainsKey(changedFileId))
                            {
                                var existingEntry = _cloudEntriesCache[changedFileId];
                                var parent = existingEntry.Parent;
                                if (parent != null && parent.Children != null)
                                {
                                    parent.Children = parent.Children.Where(e => e.Id != changedFileId).ToArray();
                                }

                                // Breadth-first walk: the directory's direct children are dropped
                                // from the cache, subdirectories are queued, and each queued
                                // directory's children are processed in turn until the queue is
                                // empty.
                                if (existingEntry is CloudDirectoryEntry) // remove the whole cache branch if it's a directory.
                                {
                                    CloudDirectoryEntry dirEntry = (CloudDirectoryEntry)existingEntry;
                                    var dirEntriesLeft = new Queue<CloudDirectoryEntry>();
                                    bool moreChildrenKeysToRemove = true;
                                    while (moreChildrenKeysToRemove)
                                    {
                                        moreChildrenKeysToRemove = false;

                                        foreach (CloudFileSystemEntry child in dirEntry.Children)
                                        {
                                            this._cloudEntriesCache.Remove(child.Id);
                                            if (child is CloudDirectoryEntry)
                                            {
                                                dirEntriesLeft.Enqueue((CloudDirectoryEntry)child);
                                            }
                                        }

                                        if (dirEntriesLeft.Count > 0)
                                        {
                                            dirEntry = dirEntriesLeft.Dequeue();
                                            moreChildrenKeysToRemove = true;
                                        }
                                    }
                                }
                                // The deleted entry itself is removed last, after its own parent
                                // link and its descendants.
                                _cloudEntriesCache.Remove(changedFileId);
                            }
                        }
                        #endregion
                        else
                        {
                            // Add the new change to the known list of changes.
                            _changes[changedFileId] = change;

                            // Re calculate the cache where needed.
                            CloudFileSystemEntry changedEntry = null;

                            #region Changed entity
                            // A known entry is updated in place (name, modified date, and size
                            // when reported), so its object identity and parent links are kept.
                            if (this._cloudEntriesCache.ContainsKey(changedFileId))
                            {
                                // A change in parent is not reflected here: the entry stays under
                                // the parent it had in the cache.
                                changedEntry = _cloudEntriesCache[changedFileId];
                                changedEntry.Name = changedFile.Title;
                                changedEntry.Modified = changedFile.ModifiedDate;
                                if (changedFile.FileSize.HasValue)
                                {
                                    changedEntry.Size = changedFile.FileSize.Value;
                                }
                            }
                            #endregion
                            #region New entity
                            else
                            {
                                // The parent is looked up only in the cache; a parent that is not
                                // cached leaves the new entry detached.
                                CloudDirectoryEntry parentFolderEntry = null;
                                if (changedParent != null && _cloudEntriesCache.ContainsKey(changedParent.Id))
                                {
                                    parentFolderEntry = (CloudDirectoryEntry)_cloudEntriesCache[changedParent.Id];
                                }

                                // Convert the received CloudDirectoryEntry to the expected type (CloudFileSystemEntry).
                                changedEntry = ConvertGoogleDriveFileToCloudFileSystemEntry(changedFile,
                                    parentFolderEntry,
                                    preventAddEntryToParentChildren: true);
                                // New entries are cached even when their parent is unknown, so
                                // later changes to the same id take the update path.
                                _cloudEntriesCache[changedFileId] = changedEntry;

                                // Children is replaced by a new array that includes the entry, the
                                // same pattern the files graph uses.
                                if (parentFolderEntry != null && parentFolderEntry.Children != null)
                                {
                                    parentFolderEntry.Children = parentFolderEntry.Children.Concat(Enumerable.Repeat(changedEntry, 1)).ToArray();
                                }

                                #region Hook-up parent folder when folders are recreated
                                // Only directories are considered as parents for queued entries; a
                                // new file with a missing parent is cached but never queued, so it
                                // stays detached.
                                if (changedEntry is CloudDirectoryEntry) // Hook-up parent folder when folders are recreated
                                {
                                    var changedDirEntry = (CloudDirectoryEntry)changedEntry;
                                    var parentTempNode = parentsTemp.First;
                                    while (parentTempNode != null)
                                    {
                                        var parentTempNodeNext = parentTempNode.Next;

                                        var queuedEntry = parentTempNode.Value;
                                        // Queued entries were added to _changes before being
                                        // queued, and have a first parent (their deletion check
                                        // failed), so this lookup and First() both succeed.
                                        var queuedChange = _changes[queuedEntry.Id];
                                        var queuedFile = queuedChange.File;
                                        string queuedParentId = queuedFile.Parents.First().Id;

                                        // Example: subfolder S queued because its parent P was
                                        // missing; when P is added here, S.Parent becomes P, S
                                        // joins P.Children and leaves the queue.
                                        if (queuedParentId == changedEntry.Id)
                                        {
                                            queuedEntry.Parent = changedDirEntry;
                                            changedDirEntry.Children = changedDirEntry.Children.Concat(Enumerable.Repeat(queuedEntry, 1)).ToArray();
                                            parentsTemp.Remove(parentTempNode);
                                        }

                                        parentTempNode = parentTempNodeNext;
                                    }

                                    // Only directories whose own parent is still missing are
                                    // queued to be claimed later.
                                    if (parentFolderEntry == null)
                                    {
                                        parentsTemp.AddLast(changedDirEntry);
                                    }
                                }
                                #endregion
                            }
                            #endregion
                        }
                    }
                }

                // Returns the live _changes instance, not a copy, even when a page failed; in that
                // case result carries the failure code.
                return this._changes;
            }
            catch (Exception ex)
            {
                _logger.Log("GoogleCloud.ListChanges: an error is occurred.");
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }


        protected CloudFileSystemEntry ConvertGoogleDriveFileToCloudFileSystemEntry(GoogleDriveFileDTO file, CloudDirectoryEntry parentDir = null, bool preventAddEntryToParentChildren = false)
        {
            CloudFileSystemEntry entry = null;
            // A missing size (Drive folders and some native file types report none) becomes 0.
            var length = file.FileSize ?? 0;
            // Only the Drive folder MIME type becomes a directory entry; every other MIME type
            // becomes a file entry.
            if (file.MimeType == MIMETYPE_FOLDER)
            {
                entry = new CloudDirectory(file.Id,
                    file.Title,
                    length,
                    file.ModifiedDate,
                    parentDir);
            }
            else
            {
                entry = new CloudFile(file.Id,
                    file.Title,
                    length,
                    file.ModifiedDate,
                    parentDir);
            }

            // With the flag set, only Parent is set on the entry; the caller decides whether and
            // when to append it to parentDir.Children.
            if (parentDir != null && !preventAddEntryToParentChildren)
            {
                // The id check keeps the same file from being appended twice when it is converted
                // more than once.
                if (!parentDir.Children.Any(e => e.Id == entry.Id))
                {
                    parentDir.Children = parentDir.Children.Concat(Enumerable.Repeat(entry, 1)).ToArray();
                }
            }

            return entry;
        }

        protected IEnumerable<CloudFileSystemEntry> CreateCloudFileSystemEntriesFromChanges()
        {
            var rootFilesCache = new LinkedList<CloudFileSystemEntry>();

            lock (_listChangesLocker)
            {
                foreach (var changedFileId in _changes.Keys)
                {
                    GoogleDriveChangeDTO change = _changes[changedFileId];
                    GoogleDriveFileDTO file = change.File;
                    GoogleDriveParentReferenceDTO parent = file.Parents != null ? file.Parents.FirstOrDefault() : null;

                    if (parent != null && parent.IsRoot)
                    {
                        GoogleDriveChangeDTO parentChange = _changes[parent.Id];
                    }
                }
            }

            return rootFilesCache;
        }

        /// <summary>
        /// Used to contain the current changes as an internal state.
        /// The temporary changes hashset is used to accumulate the passed current request changes.
        /// </summary>
        protected string ListChangesPerPage(HashSet<GoogleDriveChangeDTO> tempChangesHashSet, Dictionary<string, GoogleDriveChangeDTO> tempChanges, string pageToken, out AppOrCloudInitializationResult result)
        {
            // Deleted items are included on purpose, because ListChanges uses them to prune the
            // cache and the change map.
            var parameters = new Dictionary<string, string>{
                { "includeDeleted"   , "true" },
                { "includeSubscribed", "true" },
                { "maxResults"       , "1000" /* max value is 1 000 */ }
            };
            // Without a cursor the server lists changes from the start; after the first page, the
            // cursor makes later requests incremental.
            if (_lastChangeId != null)
                parameters["startChangeId"] = _lastChangeId.ToString();
            if (!string.IsNullOrEmpty(pageToken))
                parameters["pageToken"] = pageToken;
            _logger.Log("GoogleCloud.ListChangesPerPage: Getting changes for changeId={0} and pageToken={1}", _lastChangeId, pageToken);
            var response = WebGetString("https://www.googleapis.com/drive/v2/changes",
                                         GetQuery(parameters),
                                         out result);
            if (response == null)
            {
                _logger.Log("GoogleCloud.ListChangesPerPage: Failed to get changes.");
                // A null return means both "no more pages" and "failed"; callers must check result
                // to tell them apart.
                return null;
            }

            _logger.Log("GoogleCloud.ListChangesPerPage: Changes was got successfully. Parsing the response into object graph...");
            GoogleDriveChangesResponseDTO changes = null;
            try
            {
                changes = responseParser.ParseChanges(response);
                _logger.Log("GoogleCloud.ListChangesPerPage: Changes object graph has been created from the response successfully. Filling changes to the temp dictionary...");
            }
            catch (Exception ex)
            {
                _logger.Log("GoogleCloud.ListChangesPerPage: Failed to parse the changes response. See the exception bellow.");
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
            // The cursor is moved before the items are merged, which is what ListChanges compares
            // to decide on another pass.
            if (_lastChangeId == null || _lastChangeId.Value != changes.LargestChangeId)
            {
                _lastChangeId = changes.LargestChangeId;
            }

            foreach (GoogleDriveChangeDTO change in changes.Items)
            {
                tempChangesHashSet.Add(change);
                // Later changes for the same file id overwrite earlier ones in the temp
                // dictionary.
                tempChanges[change.FileId] = change;
            }

            // Null on the last page, which ends the page loop unless the cursor moved.
            return changes.NextPageToken;
        }

        IEnumerable<CloudFileSystemEntry> GetChildrenRecursively(CloudDirectoryEntry folder, out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            // Pre check for folders recursion speed optimization
            bool sublevelsPathsExist = _cloudHelper.CheckDirectoryIsSubpathAtLeastOnePathIfPathsNotNull(folder, filterOnlyPaths);
            // When filterOnlyPaths rules out everything below this folder, the branch is skipped
            // without any request, and the result is Ok with no entries.
            if (!sublevelsPathsExist)
            {
                result = AppOrCloudInitializationResult.Ok;
                return Enumerable.Empty<CloudFileSystemEntry>();
            }

            // One listing request per directory visited; the entries returned have Parent set but
            // are not added to folder.Children.
            IEnumerable<CloudFileSystemEntry> children = GetChildren(folder, out result);
            if (children == null)
            {
                return null;
            }

            var allChildren = children.ToList();
            var childDirs = allChildren.OfType<CloudDirectoryEntry>().ToList();
            // Depth-first: each subdirectory's entire subtree is appended after the direct
            // children, so a parent always comes before its descendants in the result.
            foreach (var childDir in childDirs)
            {
                // result ends up holding the outcome of the last call made; a null from any level
                // aborts the whole walk with that level's code.
                var recursiveChildren = GetChildrenRecursively(childDir, out result, filterOnlyPaths);
                if (recursiveChildren == null)
                {
                    return null;
                }

                allChildren = allChildren.Concat(recursiveChildren).ToList();
            }

            return allChildren.ToList();
        }

        IEnumerable<CloudFileSystemEntry> GetChildren(CloudDirectoryEntry folder, out AppOrCloudInitializationResult result)
        {
            // Lists non-trashed items whose parents include this folder's id, so items under
            // several parents show up under each of them.
            string query = GetSearchQuery(folder.Id);

            Dictionary<string, GoogleDriveFileDTO> filesMap = ListFilesInternal(query, out result);
            if (result != AppOrCloudInitializationResult.Ok)
            {
                return null;
            }

            try
            {
                List<CloudFileSystemEntry> entries = new List<CloudFileSystemEntry>();
                foreach (var fileId in filesMap.Keys)
                {
                    GoogleDriveFileDTO file = filesMap[fileId];
                    // Parent is set to folder, but folder.Children is left untouched;
                    // InternalGetFolder assigns the returned list itself.
                    var entry = ConvertGoogleDriveFileToCloudFileSystemEntry(file, folder, preventAddEntryToParentChildren: true);

                    entries.Add(entry);
                }

                return entries;
            }
            catch (Exception ex)
            {
                _logger.Log("GoogleCloud.GetChildren: an error is occurred.");
                _logger.Log(ex);
                // Only conversion failures land here; failures of the listing request itself
                // return earlier with their own code.
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        private static string GetSearchQuery(string folderId)
        {
            return string.Format(@"trashed = false" +
                    " and '{0}' in parents", folderId);
        }

        private static string GetQuery(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            if (parameters == null)
            {
                return string.Empty;
            }

            // prettyPrint=false is always appended so responses come back without indentation.
            var defaultParameter = new KeyValuePair<string, string>("prettyPrint", "false");
            var allParameters = new List<KeyValuePair<string, string>>(parameters);
            allParameters.Add(defaultParameter);

            // Keys are inserted as they are and only values are URL-encoded; HttpUtility.UrlEncode
            // turns spaces into '+', so "trashed = false" is sent as trashed+%3d+false.
            return "?" + string.Join("&", allParameters.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
        }

        CloudDirectoryEntry CreateFolder(CloudDirectoryEntry parent, string name, out AppOrCloudInitializationResult result)
        {
            // Folders created under an entry without an id go under the Drive root.
            string parentId = string.IsNullOrEmpty(parent.Id) ? RootFolderId : parent.Id;
            bool requestIsForRootFolderCreation = parentId == RootFolderId;

            // The JSON is built by concatenation; name and parentId go in as escaped JSON strings.
            var data = "{\r\n\"title\": " + JsonConvert.ToString(name) + ",\r\n\"parents\": [{\"id\":" + JsonConvert.ToString(parentId) + "}],\r\n\"mimeType\": \"" + MIMETYPE_FOLDER + "\"}";

            // This posts to the files endpoint with a JSON content type, using the token-refresh
            // retry in WebPostString.
            string response = WebPostString(data, out result);
            if (response == null) {
                return null;
            }

            CloudDirectoryEntry entry = ParseFolder(parent, response);
            
            // Creating a folder directly under the Drive root is reported to usage analytics as a
            // sign-up for this cloud type.
            if (requestIsForRootFolderCreation && entry != null)
            {
                UsageAnalytics.UsageAnalytics.Instance.App_CloudSignUp(RenleNo.BLTypes.CloudType.GoogleDrive);
            }

            if (entry != null)
            {
                // A new folder has no children, so an empty list is set here; callers can then use
                // it right away without listing it.
                entry.Children = new List<CloudFileSystemEntry>();
            }

            return entry;
        }

        CloudDirectoryEntry ParseFolder(CloudDirectoryEntry parent, string response)
        {
            try
            {
                var expConv = new Newtonsoft.Json.Converters.ExpandoObjectConverter();
                // The response is turned into a dynamic object before parsing; any parse failure,
                // or a result that is not a directory entry, ends up as null below.
                dynamic deserializedObject = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response, expConv);

                return (CloudDirectoryEntry)responseParser.ParseFileSystemEntry(parent, deserializedObject);
            }
            catch (Exception)
            {
                return null;
            }
        }

        byte[] GetFileDataById(string id, out AppOrCloudInitializationResult result)
        {
            // The first request fetches the metadata JSON, whose DownloadUrl field points at the
            // content.
            string metadataResponse = WebGetFileById(id, out result);
            if (metadataResponse == null)
            {
                return null;
            }

            GoogleDriveFileDTO file;
            string downloadUrl;
            try
            {
                file = JsonConvert.DeserializeObject<GoogleDriveFileDTO>(metadataResponse);
                downloadUrl = file.DownloadUrl;
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }

            // The download URL is used as it is, with an empty query, and goes through the same
            // token-refresh retry as every other GET.
            return WebGet(downloadUrl, "", out result);
        }

        // returns the id of the created file
        string UploadFileMetadata(CloudDirectoryEntry parent, string name, DateTime? modifiedDate, out AppOrCloudInitializationResult result)
        {
            string parentId = string.IsNullOrEmpty(parent.Id) ? RootFolderId : parent.Id;

            // Marks the file as created by this app with a private property whose value is ROOT.
            var targetAppProperty = new
            {
                key        = "targetApp",
                value      = ROOT,
                visibility = "PRIVATE"
            };

            // The anonymous object serializes to the Drive v2 file resource shape: title, parent
            // ids, MIME type and custom properties.
            var data = new
            {
                title      = name,
                parents    = new [] { new { id = parentId } },
                mimeType   = "application/unknown",
                properties = new [] { targetAppProperty }
            };

            string json = JsonConvert.SerializeObject(data);
            string response = WebPostString(json, out result);
            if (response == null)
            {
                return null;
            }

            // A response that cannot be parsed or carries no id is reported as an internal error,
            // so UploadFile never uploads content without a target id.
            string fileId = GetFileId(response);
            if (fileId == null)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }

            result = AppOrCloudInitializationResult.Ok;
            return fileId;
        }

        // update metadata
        private bool UpdateFileModifiedDate(string fileId, DateTime modifiedDate, out AppOrCloudInitializationResult result)
        {
            // Overwritten by the out argument below; it only satisfies definite assignment.
            result = AppOrCloudInitializationResult.InternalError;

            var partialGoogleDriveFileDTO = new
            {
                modifiedDate = modifiedDate.ToString("o")
            };

            // Without setModifiedDate=true the server ignores a client-supplied modifiedDate.
            var additionalParameters = new Dictionary<string, string> {
                {"setModifiedDate", "true"}
            };

            // The response body is not needed; success is judged from the result code alone.
            WebPatchFilesJson(fileId, partialGoogleDriveFileDTO, additionalParameters, out result);

            return result == AppOrCloudInitializationResult.Ok;
        }

        private static string GetFileId(string response)
        {
            try
            {
                var file = JsonConvert.DeserializeObject<GoogleDriveFileDTO>(response);
                return file.Id;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string WebGetFileById(string id, out AppOrCloudInitializationResult result)
        {
            // The id is passed as the "query" argument, so the request URL is the files endpoint
            // followed directly by the id.
            return WebGetString("https://www.googleapis.com/drive/v2/files/", id, out result);
        }

        private byte[] WebGet(string url, string query, out AppOrCloudInitializationResult result)
        {
            // Two attempts at most: once with the current token, then once after a refresh,
            // whatever made the first attempt fail.
            var headers = GetHeaders();
            if (headers != null)
            {
                byte[] bytes = this.web.Get(url + query,
                                            out result,
                                            headers);
                if (bytes != null)
                {
                    return bytes;
                }
            }

            GoogleToken oldToken = token;

            // A refresh is attempted whenever the first attempt returned null, not only after an
            // authorization error, and also when there was no token at all.
            TokenWrapper tokenWrapper = this.refreshTokenFunc(token, this._tokenManager, null);
            this.token = tokenWrapper.Token as GoogleToken;

            if (token == null)
            {
                // Restoring the old token keeps a later call able to try it again instead of
                // running with no token.
                this.token = oldToken;
                result = tokenWrapper.AppOrCloudInitializationResult;
                return null;
            }

            // Headers are rebuilt here so the retry carries the refreshed access token.
            return this.web.Get(url + query,
                                out result,
                                GetHeaders());
        }

        private string WebGetString(string url, string query, out AppOrCloudInitializationResult result)
        {
            // Same two-attempt pattern as WebGet: current token first, then one refresh and one
            // retry.
            var headers = GetHeaders();
            if (headers != null)
            {
                string res = this.web.GetString(url + query,
                                                out result,
                                                headers);
                if (res != null)
                {
                    return res;
                }
            }

            GoogleToken oldToken = token;

            // Refreshes on any null response, so a plain server or network error also costs a
            // token refresh.
            TokenWrapper tokenWrapper = this.refreshTokenFunc(token, this._tokenManager, null);
            this.token = tokenWrapper.Token as GoogleToken;

            if (token == null)
            {
                this.token = oldToken;
                result = tokenWrapper.AppOrCloudInitializationResult;
                return null;
            }

            return this.web.GetString(url + query,
                                      out result,
                                      GetHeaders());
        }

        private string WebPatchFilesJson(string fileId, object jsonObj, IDictionary<string, string> additionalGetParameters, out AppOrCloudInitializationResult result)
        {
            // Pseudo patch through the method override header
            var patchMethodOverrideHeader = new Dictionary<string, string>{
                { "X-HTTP-Method-Override", "PATCH" }
            };

            var requestUrl = string.Concat(API_URL, "/files/", fileId);
            // Only the fields of jsonObj are sent; Drive v2 PATCH leaves every other field of the
            // file unchanged.
            var jsonDataStr = JsonConvert.SerializeObject(jsonObj);
            return WebPostString(requestUrl, jsonDataStr, additionalGetParameters, patchMethodOverrideHeader, out result);
        }

        private string WebPost(byte[] data, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders("application/json");
            if (headers != null)
            {
                string res = this.web.Post("https://www.googleapis.com/drive/v2/files",
                                           data,
                                           out result,
                                           headers);
                if (res != null)
                {
                    return res;
                }
            }

            GoogleToken oldToken = token;

            TokenWrapper tokenWrapper = refreshTokenFunc(token, _tokenManager, null);
            token = tokenWrapper.Token as GoogleToken;

            if (token == null)
            {
                token = oldToken;
                result = tokenWrapper.AppOrCloudInitializationResult;
                return null;
            }

            return this.web.Post("https://www.googleapis.com/drive/v2/files",
                                 data,
                                 out result,
                                 GetHeaders("application/json"));
        }

        private string WebPostString(string data, out AppOrCloudInitializationResult result)
        {
            // Null URL, parameters and headers pick the defaults: the files endpoint with no extra
            // query parameters or headers.
            return WebPostString(null, data, null, null, out result);
        }

        // Note: use null values to imply defaults
        private string WebPostString(string requestUrl, string data, IDictionary<string, string> additionalGetParameters, IDictionary<string, string> additionalHeaders, out AppOrCloudInitializationResult result)
        {
            // Extra query parameters are added after the URL is chosen, so they also apply to the
            // default endpoint.
            string computedRequestUrl = requestUrl ?? "https://www.googleapis.com/drive/v2/files";
            computedRequestUrl = Tools.ConcatAdditionalGetParametersToURL(computedRequestUrl, additionalGetParameters);
            
            const string JSON_CONTENT_TYPE = "application/json";
            // additionalHeaders are merged into the auth headers, so they must not repeat any of
            // the fixed header names.
            var headers = GetHeaders(JSON_CONTENT_TYPE, additionalHeaders);
            if (headers != null)
            {
                string res = this.web.PostString(computedRequestUrl,
                                                 data,
                                                 out result,
                                                 headers);
                if (res != null)
                {
                    return res;
                }
            }

            // The refresh and retry follow the same rules as WebGetString.
            GoogleToken oldToken = token;
            TokenWrapper tokenWrapper = refreshTokenFunc(token, _tokenManager, null);
            token = tokenWrapper.Token as GoogleToken;

            if (token == null)
            {
                token = oldToken;
                result = tokenWrapper.AppOrCloudInitializationResult;
                return null;
            }

            // Rebuilt after the refresh so the retry carries the new access token along with the
            // same extra headers.
            headers = GetHeaders(JSON_CONTENT_TYPE, additionalHeaders);

            return this.web.PostString(
                computedRequestUrl,
                data,
                out result,
                headers);
        }

        private bool WebPutJson(string fileId, object dataObject, IDictionary<string, string> additionalGetParameters, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            string contentType = "application/json";
            string requestUrl = "https://www.googleapis.com/drive/v2/files";

            string jsonDataStr = JsonConvert.SerializeObject(dataObject);
            using (var jsonDataStream = new MemoryStream())
            {
                using (var writer = new StreamWriter(jsonDataStream))
                {
                    writer.Write(jsonDataStr);
                    jsonDataStream.Seek(0, SeekOrigin.Begin);

                    return WebPut(requestUrl, contentType, fileId, jsonDataStream, additionalGetParameters, cancellation, out result);
                }
            }
        }

        private bool WebPut(string fileId, Stream contentStream, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            return WebPut(null, null, fileId, contentStream, null, cancellation, out result);
        }

        private bool WebPut(string requestUrl, string contentType, string fileId, Stream contentStream, IDictionary<string, string> additionalGetParameters, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            // With no URL given, the file id fills the upload URL's placeholder, so the body
            // replaces that file's content.
            string computedRequestUrl = string.Format(requestUrl ?? UPLOAD_URL, fileId);
            computedRequestUrl = Tools.ConcatAdditionalGetParametersToURL(computedRequestUrl, additionalGetParameters);

            // Content with an unknown type is sent as application/unknown, the same MIME type
            // UploadFileMetadata gives new records.
            var headers = GetHeaders(contentType ?? "application/unknown");
            if (headers != null)
            {
                web.Put(computedRequestUrl,
                        contentStream,
                        headers,
                        cancellation,
                        out result);
                if (result == AppOrCloudInitializationResult.Ok)
                {
                    return true;
                }
                // A cancelled upload returns at once, without a token refresh or a retry.
                if (result == AppOrCloudInitializationResult.CancelRequested)
                {
                    return false;
                }
            }

            // Any other failure, including having no token, goes through one refresh and one
            // retry, just like the other Web* helpers.
            GoogleToken oldToken = token;

            TokenWrapper tokenWrapper = refreshTokenFunc(token, _tokenManager, null);
            token = tokenWrapper.Token as GoogleToken;

            if (token == null)
            {
                token = oldToken;
                result = tokenWrapper.AppOrCloudInitializationResult;
                return false;
            }

            web.Put(computedRequestUrl,
                    contentStream,
                    GetHeaders("application/unknown"),
                    cancellation,
                    out result);

            // Success is judged only by the result code, since this PUT returns no body to check.
            return result == AppOrCloudInitializationResult.Ok;
        }

        private string WebGetCloudInfo(out AppOrCloudInitializationResult result)
        {
            // API_URL plus "/about" returns account data, including the quota figures
            // GetCloudSpaceInfo reads.
            return WebGetString(API_URL, API_ABOUT_QUERY, out result);
        }

        protected void RefreshCloudSpaceInfo(out AppOrCloudInitializationResult result)
        {
            var cloudSpaceInfo = GetCloudSpaceInfo(out result);
            // On failure the previous snapshot is kept, so CloudSpaceInfo may be stale but does
            // not revert to null.
            if (cloudSpaceInfo == null)
            {
                return;
            }

            lock (_cloudSpaceInfoLockObject)
            {
                _cloudSpaceInfo = cloudSpaceInfo;
            }
        }

        protected BLTypes.CloudSpaceInfo GetCloudSpaceInfo(out AppOrCloudInitializationResult result)
        {
            var response = WebGetCloudInfo(out result);
            if (response == null)
            {
                return null;
            }

            try
            {
                var expConv = new Newtonsoft.Json.Converters.ExpandoObjectConverter();
                dynamic deserializedObj = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(response, expConv);

                // Both quota fields are read as strings; if either is missing or not a number,
                // TryParse fails and null is returned while result stays Ok from the GET.
                string quotaBytesUsedAggregateStr = deserializedObj.quotaBytesUsedAggregate;
                string quotaBytesTotalStr = deserializedObj.quotaBytesTotal;
                long quotaBytesUsedAggregate, quotaBytesTotal;
                bool quotaBytesUsedAggregateOk = long.TryParse(quotaBytesUsedAggregateStr, out quotaBytesUsedAggregate);
                bool quotaBytesTotalOk = long.TryParse(quotaBytesTotalStr, out quotaBytesTotal);
                // For example quotaBytesUsedAggregate "1000" and quotaBytesTotal "5000" give a
                // snapshot of 1000 used out of 5000 total.
                if (quotaBytesUsedAggregateOk && quotaBytesTotalOk)
                {
                    return new RenleNo.BLTypes.CloudSpaceInfo(quotaBytesUsedAggregate, quotaBytesTotal);
                }
                return null;
            }
            catch (Exception)
            {
                // Any deserialization or dynamic binding error counts as an internal error, and
                // the cached snapshot is left as it was.
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            DeleteFileSystemEntryCore(path, out result);
        }

        protected virtual void DeleteFileSystemEntryCore(string path, out AppOrCloudInitializationResult result)
        {
            AppOrCloudInitializationResult internalGetResult;
            // InternalGetFileSystemEntry applies FixRoot itself, so the path may be given with or
            // without the ROOT prefix.
            CloudFileSystemEntry fileFoundResult = InternalGetFileSystemEntry(path, out internalGetResult);
            if (fileFoundResult == null)
            {
                // This fallback calls InternalGetFolder with the path as given, without FixRoot.
                fileFoundResult = InternalGetFolder(path, out internalGetResult);
            }

            if (fileFoundResult != null)
            {
                // Deleting through the parent's children collection removes the item from that
                // folder rather than deleting the file by id.
                DeleteChildCore(fileFoundResult.Parent.Id, fileFoundResult.Id, out result);
                return;
            }

            // Nothing found: Ok when the path does not exist, else the lookup's failure.
            result = internalGetResult;
        }

        private void DeleteChildCore(string parentId, string childId, out AppOrCloudInitializationResult result)
        {
            // No token means no request and no refresh attempt here, unlike the Web* helpers; the
            // result is an authentication error.
            var headers = GetHeaders("application/unknown");
            if (headers != null)
            {
                // In Drive v2 this children.delete call removes the child from the given parent
                // folder.
                this.web.Delete(
                    $"https://www.googleapis.com/drive/v2/files/{parentId}/children/{childId}",
                    headers,
                    out result
                );
            }
            else
            {
                result = AppOrCloudInitializationResult.AuthenticationException;
            }
        }

        private bool DeleteFileByIdCore(string fileId, out AppOrCloudInitializationResult result)
        {
            // Also makes no refresh attempt: without a token it reports an authentication error
            // and returns false.
            var headers = GetHeaders("application/unknown");
            if (headers != null)
            {
                // Drive v2 files.delete removes the file outright, skipping the trash; UploadFile
                // uses it to discard a freshly created record.
                this.web.Delete(
                    $"https://www.googleapis.com/drive/v2/files/{fileId}",
                    headers,
                    out result
                );

                return result == AppOrCloudInitializationResult.Ok;
            }
            else
            {
                result = AppOrCloudInitializationResult.AuthenticationException;
                return false;
            }
        }

        public bool CheckCloudAccessable()
        {
            return true;
        }
    }
}
