/*
 * Adapts the app's cloud abstraction to the Box REST API by mapping slash-separated paths, rebased
 * under a fixed clipboard root, to Box folder and file ids. Each path lookup starts at the Box
 * root folder (id "0") and walks down one name at a time, fetching each folder with its children,
 * so it costs one folder request per level plus paging requests for large folders. Every request
 * carries a bearer header built from the current token. The Web* getters ask the injected refresh
 * callback for a new token and retry once when the first attempt returns nothing. Outcomes are
 * reported through an out status, not exceptions, except for null arguments and one missing-folder
 * case in downloads. Quota figures are fetched at construction and after each upload, and are read
 * under a lock.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RenleNo.BLTypes;
using RenleNo.Library.CloudImplementations.Box;
using RenleNo.Storage;
using RenleNo.UsageAnalytics;
using RenleNo.Utils;
using RenleNo.Utils.Web;

namespace RenleNo.Library.CloudImplementations
{
    public class BoxCloud : Cloud
    {
        /// <summary>
        /// Public path methods rebase paths under this folder through FixRoot. The leading and
        /// trailing slashes make both the StartsWith check and plain concatenation produce
        /// well-formed paths.
        /// </summary>
        private const string ROOT = "/CloudClipboard/";
        private const string API_URL = "https://api.box.com/2.0";
        /// <summary>
        /// {0} is either empty or an existing file's id followed by a slash. The same template
        /// therefore reaches the new-file upload endpoint or the new-version endpoint of one file.
        /// </summary>
        private const string UPLOAD_URL = "https://upload.box.com/api/2.0/files/{0}content";
        private const string USER_INFO_URL = API_URL + "/users/me";
        /// <summary>
        /// Sent unescaped as the fields value of item-list requests made by GetFolderItemsById; it
        /// holds only letters, underscores and commas.
        /// </summary>
        private const string ITEM_FIELDS =
            "type,id,name,etag,sequence_id,sha1,size,path_collection,parent,modified_at,created_at,content_created_at,content_modified_at,trashed_at,item_status,description";
        private TokenManager _tokenManager;
        private readonly ILog _logger;
        /// <summary>
        /// Overwritten by GetCloudSpaceInfo with each successfully parsed user-info response.
        /// </summary>
        private BoxUserDTO _currentUserInfo;
        private readonly CloudHelper _cloudHelper;

        /// <summary>
        /// Guards _cloudSpaceInfo, which RefreshCloudSpaceInfo writes and the CloudSpaceInfo getter
        /// reads, possibly from different threads.
        /// </summary>
        protected readonly object _cloudSpaceInfoLockObject = new object();

        #region Properties / Fields

        protected CloudSpaceInfo _cloudSpaceInfo;
        public CloudSpaceInfo CloudSpaceInfo
        {
            get
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    // Hands out a fresh copy so callers never share or mutate the cached instance.
                    // The value is null until the first quota request succeeds.
                    return _cloudSpaceInfo != null
                        ? new CloudSpaceInfo(_cloudSpaceInfo.QuotaBytesUsed, _cloudSpaceInfo.QuotaBytesTotal)
                        : null;
                }
            }
        }

        public string CloudURL
        {
            get { return "http://box.com"; }
        }

        private readonly Web web;
        private readonly CloudResponseParser responseParser;
        /// <summary>
        /// Read by GetHeaders for every request and replaced after a successful refresh. While it
        /// is null, every request reports TokenIsCorrupted without touching the network.
        /// </summary>
        private BoxToken token;
        /// <summary>
        /// Receives the current token, the token manager and a null form position. A wrapper whose
        /// Token is null or not a BoxToken counts as a failed refresh, and the wrapper's status is
        /// then passed on.
        /// </summary>
        private readonly Func<TokenBase, TokenManager, FormPosition, TokenWrapper> refreshTokenFunc;

        #endregion

        #region Public Methods

        public BoxCloud(Web web, CloudResponseParser responseParser, BoxToken token, TokenManager tokenManager,
            Func<TokenBase, TokenManager, FormPosition, TokenWrapper> refreshTokenFunc, ILog logger)
        {
            this.web = web;
            this.responseParser = responseParser;
            this.token = token;
            this._tokenManager = tokenManager;
            this.refreshTokenFunc = refreshTokenFunc;
            this._logger = logger;

            _cloudHelper = new CloudHelper(this);

            // The constructor makes a user-info request; any failure is swallowed and only leaves
            // quota info null.
            RefreshCloudSpaceInfo();
        }

        public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
                throw new ArgumentNullException();

            // For example, "docs/a.txt" and "/docs/a.txt" both become
            // "/CloudClipboard/docs/a.txt".
            path = FixRoot(path);
            return InternalGetFolder(path, out result);
        }

        public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
                throw new ArgumentNullException();

            path = FixRoot(path);
            return InternalEnsureFolderExists(path, out result);
        }

        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation,
            out AppOrCloudInitializationResult result)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (file == null)
                throw new ArgumentNullException(nameof(file));

            path = FixRoot(path);
            var entry = InternalGetFileSystemEntry(path, out result);
            // A missing file with status Ok means a fresh upload. A null entry with any other
            // status is a failed lookup and ends the upload.
            if (entry == null && result != AppOrCloudInitializationResult.Ok)
                return false;
            // For an existing file with id "123", the prefix "123/" makes the request upload a new
            // version of that file. An empty prefix creates a new file in the parent folder.
            var prefix = entry != null
                ? entry.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/"
                : "";

            string folderPath, name;
            path.ExtractPathElements(out folderPath, out name);
            // Creates any missing folders along the path, one POST per missing level, and
            // overwrites the status from the entry lookup.
            var folder = InternalEnsureFolderExists(folderPath, out result);
            if (folder == null)
                return false;
            // The whole stream is read into memory before the multipart request is built.
            var data = new Dictionary<string, object>
            {
                {"filename", new FileParameter(file.ToByteArray(), name)},
                {"parent_id", folder.Id},
            };
            // Attributes travel as one JSON string part; without a date, Box applies its own
            // modification time.
            if (modifiedDate.HasValue)
            {
                var attrData = new
                {
                    name = name,
                    parent = new {id = folder.Id},
                    content_modified_at = modifiedDate,
                };
                var attrJson = JsonConvert.SerializeObject(attrData);
                data["attributes"] = attrJson;
            }
            MultiPartPost(prefix, data, out result);

            // Quota is refreshed even after a failed upload; that request's status is discarded,
            // so the returned result stays the upload's.
            RefreshCloudSpaceInfo();

            return result == AppOrCloudInitializationResult.Ok;
        }

        public Stream DownloadFile(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            path = FixRoot(path);
            string folderPath;
            string name;
            path.ExtractPathElements(out folderPath, out name);
            // A missing folder with status Ok throws FileNotFoundException. A missing file inside
            // an existing folder instead returns null with status Ok.
            var folder = InternalGetFolder(folderPath, out result);
            if (folder == null)
            {
                if (result != AppOrCloudInitializationResult.Ok)
                    return null;
                throw new FileNotFoundException(path);
            }
            // Searches the children already loaded by InternalGetFolder, so no extra request is
            // made; the name match is ordinal and case-sensitive.
            var entry = GetChildByName(folder, name);
            if (entry == null)
                return null;
            // The full file content is buffered in memory and wrapped in a MemoryStream positioned
            // at zero.
            var bytes = GetFileContentById(entry.Id, out result);
            if (bytes == null)
                return null;
            return new MemoryStream(bytes);
        }

        public CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            if (path == null)
                throw new ArgumentNullException();

            path = FixRoot(path);
            return InternalGetFileSystemEntry(path, out result);
        }

        /// <summary>
        /// Searches only beneath the clipboard root folder and keys results by Box id, so an entry
        /// returned on two pages is kept once. Returns null when a request fails and an empty
        /// dictionary when the root folder does not exist.
        /// </summary>
        public Dictionary<string, BoxFileSystemEntryDTO> SearchEntriesInternal(string query,
            out AppOrCloudInitializationResult result)
        {
            var returnedEntries = new Dictionary<string, BoxFileSystemEntryDTO>();
            // ROOT is already rooted, so it skips FixRoot.
            var folder = InternalGetFolder(ROOT, out result);
            if (folder == null)
            {
                if (result != AppOrCloudInitializationResult.Ok)
                    return null;
                return returnedEntries;
            }

            // Default: 30, Maximum: 200
            var limit = 200;
            var offset = 0;
            int? totalCount = null;
            var countOfHaveEntries = 0;

            var entries = new List<CloudFileSystemEntry>();

            var responseParser = this.responseParser as BoxCloudResponseParser;

            // defaults to 0 if not set|sent
            query = query ?? "0";
            do
            {
                // The query is escaped, while the folder id and paging numbers go into the URL as
                // they are.
                string url =
                    $"{API_URL}/search?query={Uri.EscapeDataString(query)}&ancestor_folder_ids={folder.Id}&offset={offset}&limit={limit}";
                var response = WebGetJsonTokenSafe(url, out result);
                if (response == null)
                    return null;

                BoxFolderItemsResponseDTO res = responseParser.ParseFolderItemsResponse(response);
                var returnedEntriesCount = res.Entries.Length;
                // An empty page ends the paging, even when total_count promised more.
                if (returnedEntriesCount == 0)
                    break;
                // The total is taken from the first non-empty page only.
                if (!totalCount.HasValue)
                {
                    totalCount = res.TotalCount;
                    entries.Capacity = totalCount.Value;
                }

                foreach (var entry in res.Entries)
                {
                    returnedEntries[entry.Id] = entry;
                }

                countOfHaveEntries += returnedEntriesCount;
                // Paging example with total 450: pages at offsets 0, 200 and 400 bring 200, 200
                // and 50 entries. The count reaches 450, which is not below 450, so the loop
                // stops.
                offset += limit;
            } while (countOfHaveEntries < totalCount && totalCount.HasValue);

            return returnedEntries;
        }

        /// <summary>
        /// Returns null with a failure status, or an empty sequence when the folder does not exist.
        /// AllDirectories lists direct children first, then appends each subfolder's subtree in
        /// turn.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption,
            out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            if (path == null)
                throw new ArgumentNullException();

            path = FixRoot(path);
            var folder = InternalGetFolder(path, out result);
            if (folder == null)
            {
                if (result != AppOrCloudInitializationResult.Ok)
                    return null;
                return Enumerable.Empty<CloudFileSystemEntry>();
            }

            if (searchOption == CloudSearchOption.AllDirectories)
                return GetChildrenRecursively(folder, out result, filterOnlyPaths);
            return GetChildren(folder, out result);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Paths already starting with the root are returned unchanged; otherwise one leading slash
        /// is dropped before the root is prepended.
        /// </summary>
        private static string FixRoot(string path)
        {
            if (path.StartsWith(ROOT))
                return path;
            if (path.StartsWith("/"))
                path = path.Substring(1);
            return ROOT + path;
        }

        /// <summary>
        /// A path of n folder names costs n+1 folder requests, counting the Box root. A missing
        /// name returns null while the status from the last successful fetch stays Ok, which is how
        /// callers tell "not found" from "failed".
        /// </summary>
        private CloudDirectoryEntry InternalGetFolder(string path, out AppOrCloudInitializationResult result)
        {
            var entry = GetFolderById("0", null, out result);
            if (entry == null)
                return null;
            var parts = path.GetFolderParts();
            foreach (var part in parts)
            {
                var child = GetChildByName(entry, part);
                if (child == null)
                    return null;
                entry = GetFolderById(child.Id, entry, out result);
                if (entry == null)
                    return null;
            }
            return entry;
        }

        /// <summary>
        /// Recursively climbs to the nearest existing ancestor, then creates each missing level on
        /// the way back down. For "/CloudClipboard/a/b" with nothing existing, it creates
        /// CloudClipboard, then a, then b.
        /// </summary>
        private CloudDirectoryEntry InternalEnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            var folder = InternalGetFolder(path, out result);
            if (folder != null)
                return folder;

            string parentPath;
            string name;
            path.ExtractPathElements(out parentPath, out name);
            folder = InternalEnsureFolderExists(parentPath, out result);
            if (folder == null)
                return null;
            return CreateFolder(folder, name, out result);
        }

        /// <summary>
        /// Resolves the parent folder and picks the child by exact name; an empty name yields the
        /// parent itself. Files then get a fresh metadata request, because listing data is
        /// requested only with ITEM_FIELDS.
        /// </summary>
        private CloudFileSystemEntry InternalGetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            string name;

            path = FixRoot(path);
            string parentPath;
            path.ExtractPathElements(out parentPath, out name);

            var parent = InternalGetFolder(parentPath, out result);
            var entry = parent == null
                ? (CloudFileSystemEntry) null
                : string.IsNullOrEmpty(name)
                    ? parent
                    : parent.Children.FirstOrDefault(it => string.CompareOrdinal(name, it.Name) == 0);
            // total metadata from cache may be incomplete -> get the full metadata
            var file = entry as CloudFile;
            // The second check keeps entries that are also directories from being refetched
            // through the file endpoint.
            if (file != null && (entry as CloudDirectory) == null)
            {
                entry = GetFileMetadataById(file.Id, file.Parent, out result);
                if (result != AppOrCloudInitializationResult.Ok)
                {
                    _logger.Log("BoxCloud.InternalGetFileSystemEntry: Failed to get file metadata by id={0}", file.Id);
                    // Falls back to the entry from the listing but leaves the failure status in
                    // result, so callers see both.
                    return file;
                }
            }
            return entry;
        }

        private CloudDirectoryEntry GetFolderById(string id, CloudDirectoryEntry parent,
            out AppOrCloudInitializationResult result)
        {
            var response = WebGetFolderById(id, out result);
            if (response == null)
                return null;

            return ParseFolder(parent, response, out result);
        }

        /// <summary>
        /// Fetches pages of up to 999 items and collects the raw DTOs before parsing any of them. A
        /// failure on any page returns null instead of a partial list.
        /// </summary>
        private IEnumerable<CloudFileSystemEntry> GetFolderItemsById(string id, CloudDirectoryEntry cloudFolder,
            out AppOrCloudInitializationResult result)
        {
            int limit = 999;

            int offset = 0;
            int? totalCount = null;

            // We need to keep track of entry count ourselves since the 'offset/limit' based pagination returns 'total_count', but not the number of actually retrieved entries, so we need to
            // accumulate count of all the retrieved entries
            int countOfHaveEntries = 0;

            var entries = new List<CloudFileSystemEntry>();

            var dtos = new List<BoxFileSystemEntryDTO>();

            var responseParser = this.responseParser as BoxCloudResponseParser;

            do
            {
                var response = WebGetFolderItems(id, out result, limit, offset, ITEM_FIELDS);
                if (response == null)
                    return null;

                BoxFolderItemsResponseDTO res = responseParser.ParseFolderItemsResponse(response);
                var returnedEntriesCount = res.Entries.Length;
                // An empty page ends the paging, even when total_count promised more.
                if (returnedEntriesCount == 0)
                    break;
                if (!totalCount.HasValue)
                {
                    totalCount = res.TotalCount;
                    entries.Capacity = totalCount.Value;
                    dtos.Capacity = totalCount.Value;
                }
                dtos.AddRange(res.Entries);
                countOfHaveEntries += returnedEntriesCount;
                // Offset grows by the page limit; with 1500 items the pages start at 0 and 999 and
                // return 999 and 501 entries.
                offset += limit;
            } while (countOfHaveEntries < totalCount && totalCount.HasValue);

            foreach (var dto in dtos)
            {
                var child = responseParser.ParseFileSystemEntry(cloudFolder, dto);
                entries.Add(child);
            }

            return entries;
        }

        private CloudFile GetFileMetadataById(string id, CloudDirectoryEntry parent,
            out AppOrCloudInitializationResult result)
        {
            var response = WebGetFileMetadataById(id, out result);
            if (result != AppOrCloudInitializationResult.Ok)
            {
                return null;
            }

            // The converter turns nested JSON objects into ExpandoObjects, so the parser reads
            // fields dynamically.
            var converter = new ExpandoObjectConverter();
            dynamic obj;
            try
            {
                obj = JsonConvert.DeserializeObject<ExpandoObject>(response, converter);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("BoxCloud.GetFileMetadataById for {0} raised exception:", ex));
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
            return responseParser.ParseFileSystemEntry(parent, obj);
        }


        private byte[] GetFileContentById(string id, out AppOrCloudInitializationResult result)
        {
            return WebGetFileById(id, out result);
        }

        /// <summary>
        /// Failures are reported in two stages. Unparseable JSON yields InternalError, while any
        /// later exception, including a missing item_collection, yields CouldnotConnectWeb.
        /// Children come from the item_collection embedded in the folder response.
        /// </summary>
        private CloudDirectoryEntry ParseFolder(CloudDirectoryEntry parent, string response,
            out AppOrCloudInitializationResult result)
        {
            var converter = new ExpandoObjectConverter();
            dynamic obj;
            try
            {
                obj = JsonConvert.DeserializeObject<ExpandoObject>(response, converter);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("BoxCloud.ParseFolder for {0} raised exception:", response));
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
            try
            {
                CloudDirectoryEntry folder = (CloudDirectoryEntry) responseParser.ParseFileSystemEntry(parent, obj);
                // obj is dynamic, so the GetChildren overload taking item data is picked at
                // runtime from the embedded entries list.
                var children = GetChildren(folder, obj.item_collection.entries) as IEnumerable<CloudFileSystemEntry>;
                if (children == null)
                {
                    result = AppOrCloudInitializationResult.InternalError;
                    return null;
                }
                // The folder response carries only the first page of its items; a folder with
                // more is listed in full.
                if (obj.item_collection.total_count > children.Count())
                {
                    // Replaces the embedded page with the full paged listing, and its status
                    // becomes the result.
                    children = GetFolderItemsById(folder.Id, folder, out result);
                    if (children == null)
                        return null;
                }
                folder.Children = children;
                // Only the paging branch sets result, so it must be set to Ok here for the
                // embedded-page path.
                result = AppOrCloudInitializationResult.Ok;
                return folder;
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("BoxCloud.ParseFolder for {0} raised exception:", response));
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

        /// <summary>
        /// Returns null without a token; each Web* wrapper turns that into TokenIsCorrupted.
        /// </summary>
        private IDictionary<string, string> GetHeaders()
        {
            if (token == null)
                return null;
            return new Dictionary<string, string>
            {
                {"Authorization", "Bearer " + token.AccessToken}
            };
        }

        private IEnumerable<CloudFileSystemEntry> GetChildren(CloudDirectoryEntry parent,
            IEnumerable<dynamic> items)
        {
            if (parent == null)
                return null;
            // ToList parses every child now, so parser exceptions surface inside ParseFolder's try
            // block rather than during later enumeration.
            return items.Select(child => (CloudFileSystemEntry) responseParser.ParseFileSystemEntry(parent, child)).ToList();
        }

        private static CloudFileSystemEntry GetChildByName(CloudDirectoryEntry folder, string name)
        {
            return folder.Children.FirstOrDefault(it => string.CompareOrdinal(name, it.Name) == 0);
        }

        private CloudDirectoryEntry CreateFolder(CloudDirectoryEntry parent, string name,
            out AppOrCloudInitializationResult result)
        {
            if (parent == null)
            {
                _logger.Log("BoxCloud.CreateFolder: can't create: parent is not specified");
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }

            // JsonConvert.ToString quotes and escapes the name, so names containing quotes or
            // backslashes still give valid JSON.
            string data = $"{{\"name\":{JsonConvert.ToString(name)}, \"parent\": {{\"id\": \"{parent.Id}\"}}}}";
            var response = WebPostString(data, out result);
            if (response == null)
                return null;
            // The parent has no parent only when it is the Box root fetched by InternalGetFolder.
            // Since every path is rebased under ROOT, this means the clipboard folder itself is
            // being created.
            if (parent.Parent == null)
                UsageAnalytics.UsageAnalytics.Instance.App_CloudSignUp(CloudType.Box);

            // The creation response is parsed like a fetched folder, so the new entry gets its
            // Children set the same way.
            return ParseFolder(parent, response, out result);
        }

        /// <summary>
        /// Subtrees outside the filter paths are skipped with status Ok before any request is made.
        /// Otherwise the tree is listed depth-first, one paged listing per folder, and one failure
        /// anywhere returns null for the whole call.
        /// </summary>
        private IEnumerable<CloudFileSystemEntry> GetChildrenRecursively(CloudDirectoryEntry folder,
            out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            bool anyOfFilterPaths =
                _cloudHelper.CheckDirectoryIsSubpathAtLeastOnePathIfPathsNotNull(folder, filterOnlyPaths);
            if (!anyOfFilterPaths)
            {
                result = AppOrCloudInitializationResult.Ok;
                return Enumerable.Empty<CloudFileSystemEntry>();
            }

            if (folder == null)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
            var children = GetChildren(folder, out result);
            if (children == null)
                return null;
            var list = children.ToList();
            var folders = list.OfType<CloudDirectoryEntry>().ToList();
            foreach (var item in folders)
            {
                var subItems = GetChildrenRecursively(item, out result, filterOnlyPaths);
                if (subItems == null)
                    return null;
                // The accumulated list is copied once per subfolder, so cost grows with both item
                // count and folder count.
                list = list.Concat(subItems).ToList();
            }
            return list;
        }

        private IEnumerable<CloudFileSystemEntry> GetChildren(CloudDirectoryEntry folder,
            out AppOrCloudInitializationResult result)
        {
            if (folder == null)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
            return GetFolderItemsById(folder.Id, folder, out result);
        }

        #endregion

        #region Web

        /// <summary>
        /// Any null response, not only an authorization failure, triggers one token refresh and a
        /// single retry of the same URL.
        /// </summary>
        private string WebGetFolderById(string id, out AppOrCloudInitializationResult result)
        {
            var url = $"{API_URL}/folders/{id}";
            var response = WebGetString(url, out result);
            if (response != null)
                return response;
            var oldToken = token;
            var tokenResult = refreshTokenFunc(token, _tokenManager, null);
            token = tokenResult.Token as BoxToken;
            if (token == null)
            {
                // Restoring the old token keeps later requests authenticated with it; leaving null
                // would make GetHeaders fail every later call.
                token = oldToken;
                result = tokenResult.AppOrCloudInitializationResult;
                return null;
            }
            return WebGetString(url, out result);
        }

        /// <summary>
        /// Uses the same refresh-and-retry step for any URL; the search paging uses it.
        /// </summary>
        private string WebGetJsonTokenSafe(string url, out AppOrCloudInitializationResult result)
        {
            var response = WebGetString(url, out result);
            if (response != null)
                return response;
            var oldToken = token;
            var tokenResult = refreshTokenFunc(token, _tokenManager, null);
            token = tokenResult.Token as BoxToken;
            if (token == null)
            {
                token = oldToken;
                result = tokenResult.AppOrCloudInitializationResult;
                return null;
            }
            return WebGetString(url, out result);
        }

        /// <summary>
        /// The defaults apply only to callers that omit them; GetFolderItemsById passes 999 and
        /// ITEM_FIELDS.
        /// </summary>
        private string WebGetFolderItems(string folderId, out AppOrCloudInitializationResult result, int limit = 100,
            int offset = 0, String fields = ITEM_FIELDS)
        {
            var url = $"{API_URL}/folders/{folderId}/items?limit={limit}&offset={offset}&fields={fields}";
            var response = WebGetString(url, out result);
            if (response != null)
                return response;
            var oldToken = token;
            var tokenResult = refreshTokenFunc(token, _tokenManager, null);
            token = tokenResult.Token as BoxToken;
            if (token == null)
            {
                token = oldToken;
                result = tokenResult.AppOrCloudInitializationResult;
                return null;
            }
            return WebGetString(url, out result);
        }

        /// <summary>
        /// Binary variant of the same retry pattern, used for file content.
        /// </summary>
        private byte[] WebGetFileById(string id, out AppOrCloudInitializationResult result)
        {
            var url = API_URL + "/files/" + id + "/content";
            var data = WebGet(url, out result);
            if (data != null)
                return data;
            var oldToken = token;
            var tokenResult = refreshTokenFunc(token, _tokenManager, null);
            token = tokenResult.Token as BoxToken;
            if (token == null)
            {
                token = oldToken;
                result = tokenResult.AppOrCloudInitializationResult;
                return null;
            }
            return WebGet(url, out result);
        }

        private string WebGetFileMetadataById(string id, out AppOrCloudInitializationResult result)
        {
            var url = API_URL + "/files/" + id;
            var response = WebGetString(url, out result);
            if (response != null)
                return response;
            var oldToken = token;
            var tokenResult = refreshTokenFunc(token, _tokenManager, null);
            token = tokenResult.Token as BoxToken;
            if (token == null)
            {
                token = oldToken;
                result = tokenResult.AppOrCloudInitializationResult;
                return null;
            }
            return WebGetString(url, out result);
        }

        /// <summary>
        /// A failed request leaves the previous quota value in place rather than clearing it.
        /// </summary>
        private void RefreshCloudSpaceInfo()
        {
            var cloudSpaceInfo = GetCloudSpaceInfo();
            if (cloudSpaceInfo != null)
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    _cloudSpaceInfo = cloudSpaceInfo;
                }
            }
        }

        /// <summary>
        /// No token refresh or retry here; any exception, including a malformed response, yields
        /// null.
        /// </summary>
        private CloudSpaceInfo GetCloudSpaceInfo()
        {
            CloudSpaceInfo cloudSpaceInfo = null;
            try
            {
                AppOrCloudInitializationResult appOrCloudInitializationResult;
                string response = WebGetString(USER_INFO_URL, out appOrCloudInitializationResult);
                if (response != null)
                {
                    BoxUserDTO responseDTO = JsonConvert.DeserializeObject<BoxUserDTO>(response);
                    _currentUserInfo = responseDTO;
                    cloudSpaceInfo = new CloudSpaceInfo(responseDTO.Used, responseDTO.Total);
                }
            }
            catch (Exception)
            {
            }

            return cloudSpaceInfo;
        }

        /// <summary>
        /// All the Web* request wrappers below share this header check before delegating to the Web
        /// instance.
        /// </summary>
        private byte[] WebGet(string url, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return null;
            }
            return web.Get(url, out result, headers);
        }

        private string WebGetString(string url, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return null;
            }

            return web.GetString(url, out result, headers);
        }

        private void WebDelete(string url, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return;
            }
            web.Delete(url, headers, out result);
        }

        /// <summary>
        /// Posts raw bytes to the folders endpoint after the same header check.
        /// </summary>
        private string WebPost(byte[] data, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return null;
            }
            return web.Post(API_URL + "/folders/", data, out result, headers);
        }

        private string WebPostString(string data, out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return null;
            }
            return web.PostString(API_URL + "/folders/", data, out result, headers);
        }

        /// <summary>
        /// fileId fills the upload template, so an empty string targets the new-file endpoint.
        /// </summary>
        private void MultiPartPost(string fileId, IDictionary<string, object> data,
            out AppOrCloudInitializationResult result)
        {
            var headers = GetHeaders();
            if (headers == null)
            {
                result = AppOrCloudInitializationResult.TokenIsCorrupted;
                return;
            }
            web.MultiPartPost(string.Format(UPLOAD_URL, fileId), data, out result, headers);
        }

        /// <summary>
        /// Tries a file-or-folder lookup first and then a folder-only lookup. A missing entry
        /// returns quietly with the lookup's status, and the entry's type selects the files or
        /// folders endpoint.
        /// </summary>
        public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            result = AppOrCloudInitializationResult.Ok;
            path = FixRoot(path);
            var entry = InternalGetFileSystemEntry(path, out result);
            if (entry == null)
            {
                entry = InternalGetFolder(path, out result);
            }
            if (entry == null)
            {
                return;
            }
            var isFile = !(entry is CloudDirectoryEntry);
            var type = isFile ? "files" : "folders";
            string url = API_URL + $"/{type}/{entry.Id}";

            WebDelete(url, out result);
        }

        #endregion

        /// <summary>
        /// Reports access as available without making any request.
        /// </summary>
        public bool CheckCloudAccessable()
        {
            return true;
        }
    }
}
