/*
 * Wraps the Live Connect REST calls for one user and caches what it has seen. Sign-in takes two
 * steps: Authenticate builds the page address, then the code from that page is set through
 * AccessCode and RequestRefreshToken trades it for tokens. Every API call is a lambda passed to
 * Send, which gets the token as an argument so the call can be rerun after renewal. Folders and
 * the list last returned by ListAll are shared caches, and WalkFolders, UploadFile and
 * DeleteFileSystemEntry keep them in step with their own changes. CurrentAppRootFolder must be set
 * before Folders or ListAll is first read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenleNo.BLTypes;
using RenleNo.Library.SkyDrive.Objects;
using RenleNo.Library.SkyDriveApi.Objects;
using RenleNo.Library.SkyDriveApi.Utils;
using RenleNo.Storage;
using RenleNo.Utils;

namespace RenleNo.Library.SkyDriveApi
{
    /// <summary>
    /// Live Connect (v5.0) client for the user's OneDrive. The access token travels in the query
    /// string; when the service refuses it, the token is renewed with the refresh token, saved
    /// through the token manager, and the request is sent once more.
    /// </summary>
    public class SkyDrive
    {
        private const string AuthorizeUrl = "https://login.live.com/oauth20_authorize.srf";
        private const string TokenUrl = "https://login.live.com/oauth20_token.srf";
        /// <summary>
        /// The same redirect address goes into the sign-in page and into the token request, because
        /// OAuth 2 requires the redirect_uri of a code exchange to match the one used at sign-in.
        /// </summary>
        private const string RedirectUrl = "https://login.live.com/oauth20_desktop.srf";
        /// <summary>
        /// The wl.offline_access scope is what makes the token endpoint return a refresh token, and
        /// Send's renewal depends on that token.
        /// </summary>
        private const string Scope = "wl.signin wl.offline_access wl.skydrive_update";
        private const string ApiUrl = "https://apis.live.net/v5.0/";

        /// <summary>
        /// A custom delegate is needed because Func cannot take an out parameter. The token is
        /// passed in rather than captured, so Send can rerun the same request with a renewed token.
        /// </summary>
        private delegate T Request<T>(string accessToken, out AppOrCloudInitializationResult result);

        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly ILog _logger;
        private readonly TokenManager _tokenManager;
        /// <summary>
        /// A one-shot code: it is cleared by Authenticate and again after RequestRefreshToken
        /// succeeds, so a used code is never sent twice.
        /// </summary>
        private string _accessCode;
        /// <summary>
        /// Filled on the first successful fetch, with an empty FullName, so its children get names
        /// of the form "/Name".
        /// </summary>
        private OneDriveFolderEntryInfo _driveRoot;
        /// <summary>
        /// Stays null until a load finishes with Ok. After that, WalkFolders adds to it and
        /// DeleteFileSystemEntry removes from it.
        /// </summary>
        private List<OneDriveFolderEntryInfo> _folders;
        /// <summary>
        /// The same list instance that ListAll returned, so uploads and deletes made afterwards
        /// show up in the caller's copy.
        /// </summary>
        private List<OneDriveFolderEntryInfo> _listedEntries;

        public SkyDrive(string clientId, string clientSecret, ILog logger, TokenManager tokenManager)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _logger = logger;
            _tokenManager = tokenManager;
        }

        /// <summary>
        /// Starts with a saved token, so requests can go out without a sign-in. If the service
        /// refuses that token, Send renews it from the refresh token it holds.
        /// </summary>
        public SkyDrive(string clientId, string clientSecret, ILog logger, TokenManager tokenManager, AccessToken accessToken)
            : this(clientId, clientSecret, logger, tokenManager)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; private set; }

        /// <summary>
        /// The sign-in page; the code it hands back goes into AccessCode.
        /// </summary>
        public string AuthURI { get; private set; }

        /// <summary>
        /// Write-only. RequestRefreshToken reads the value through the field.
        /// </summary>
        public string AccessCode
        {
            set { _accessCode = value; }
        }

        /// <summary>
        /// The app's root folder, such as "/CloudClipboard"; every entry's full name starts with it.
        /// </summary>
        public string CurrentAppRootFolder { get; set; }

        /// <summary>
        /// Starts a sign-in by setting AuthURI; the tokens held so far are dropped unless
        /// keepAccessToken is true.
        /// </summary>
        public void Authenticate(bool keepAccessToken)
        {
            // With keepAccessToken set, the old refresh token survives, so RequestRefreshToken can
            // still fall back on it if the sign-in yields no code.
            if (!keepAccessToken)
            {
                AccessToken = null;
            }
            _accessCode = null;
            // Values are escaped with Uri.EscapeDataString, so the scope's spaces become %20, for
            // example "scope=wl.signin%20wl.offline_access%20wl.skydrive_update".
            AuthURI = AuthorizeUrl.BuildGetUrl(new Dictionary<string, string>
            {
                { "client_id", _clientId },
                { "scope", Scope },
                { "response_type", "code" },
                { "redirect_uri", RedirectUrl }
            });
        }

        /// <summary>
        /// Gets tokens for the access code from the sign-in, or else new ones for the refresh
        /// token held.
        /// </summary>
        public bool RequestRefreshToken(out AppOrCloudInitializationResult result)
        {
            var data = new Dictionary<string, string>
            {
                { "client_id", _clientId },
                { "redirect_uri", RedirectUrl },
                { "client_secret", _clientSecret }
            };
            // A pending code from a fresh sign-in takes precedence over the stored refresh token.
            if (!string.IsNullOrEmpty(_accessCode))
            {
                data["code"] = _accessCode;
                data["grant_type"] = "authorization_code";
            }
            else if (AccessToken != null && !string.IsNullOrEmpty(AccessToken.refresh_token))
            {
                data["refresh_token"] = AccessToken.refresh_token;
                data["grant_type"] = "refresh_token";
            }
            else
            {
                // With neither a code nor a refresh token, no request is sent at all.
                result = AppOrCloudInitializationResult.AuthenticationException;
                return false;
            }

            var token = SkyDriveWebHelper.ProcessPostRequest<AccessToken>(TokenUrl, data.FormatData(), SkyDriveWebHelper.RequestContentType.Url, out result);
            if (token == null || string.IsNullOrEmpty(token.access_token))
            {
                _logger.Log("SkyDrive.RequestRefreshToken: no token: {0}", result);
                // The helper can report Ok even when it returns no usable token. Mapping that case
                // to AuthenticationException means a false return never comes with Ok.
                if (result == AppOrCloudInitializationResult.Ok)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                return false;
            }

            // If the response carries no refresh token, the old one is kept, so later renewals
            // still work. For example, a refresh answer holding only access_token keeps the
            // previous refresh_token.
            if (string.IsNullOrEmpty(token.refresh_token) && AccessToken != null)
            {
                token.refresh_token = AccessToken.refresh_token;
            }
            AccessToken = token;
            _accessCode = null;
            return true;
        }

        private static string GetApiUrl(string path, string accessToken)
        {
            return (ApiUrl + path).BuildGetUrl(new Dictionary<string, string> { { "access_token", accessToken } });
        }

        /// <summary>
        /// Sends the request; when it is refused, renews and saves the token and sends it again.
        /// </summary>
        private T Send<T>(Request<T> request, out AppOrCloudInitializationResult result)
        {
            // When no token is held, an empty one is sent. The refusal that follows leads to a
            // renewal that can only succeed from a pending access code.
            var response = request(AccessToken == null ? "" : AccessToken.access_token, out result);
            // Only an AuthenticationException triggers renewal. Every other failure goes back to
            // the caller untouched.
            if (result != AppOrCloudInitializationResult.AuthenticationException)
            {
                return response;
            }

            _logger.Log("SkyDrive: the request was refused, renewing the access token...");
            AppOrCloudInitializationResult refreshResult;
            // If renewal fails, the caller gets the first response and its result, and
            // refreshResult is dropped.
            if (!RequestRefreshToken(out refreshResult))
            {
                return response;
            }
            // The new token is saved before the retry, so it survives even when the retry fails.
            // The retry happens once, and a second refusal is returned as it is.
            _tokenManager.SaveToken(Tools.SerializeToStream(AccessToken));
            return request(AccessToken.access_token, out result);
        }

        private T Get<T>(string path, out AppOrCloudInitializationResult result) where T : class
        {
            // The URL is built inside the lambda, so the retry carries the renewed token.
            return Send((string token, out AppOrCloudInitializationResult r) =>
                SkyDriveWebHelper.ProcessGetRequest<T>(GetApiUrl(path, token), out r), out result);
        }

        private OneDriveFolderEntryInfo GetDriveRoot(out AppOrCloudInitializationResult result)
        {
            // A cached root reports Ok without a request. A failed fetch leaves the cache null, so
            // the next call tries again.
            result = AppOrCloudInitializationResult.Ok;
            if (_driveRoot == null)
            {
                var root = Get<OneDriveFolderEntryMetadata>("me/skydrive", out result);
                if (root != null)
                {
                    _driveRoot = new OneDriveFolderEntryInfo { Id = root.id, Name = root.name, FullName = "", LastModified = root.client_updated_time };
                }
            }
            return _driveRoot;
        }

        /// <summary>
        /// The app's root folder first, then every folder below it; read from the service on first
        /// use and kept up to date by this client.
        /// </summary>
        public List<OneDriveFolderEntryInfo> Folders
        {
            get
            {
                if (_folders == null)
                {
                    AppOrCloudInitializationResult result;
                    var folders = new List<OneDriveFolderEntryInfo>();
                    var driveRoot = GetDriveRoot(out result);
                    // Trimming turns "/CloudClipboard/" into "CloudClipboard". That name is looked
                    // up only among the drive root's direct children.
                    var appRoot = driveRoot == null ? null : FindChildFolder(driveRoot, CurrentAppRootFolder.Trim('/'), out result);
                    if (appRoot != null)
                    {
                        folders.Add(appRoot);
                        // ListAllCore returns files and folders depth-first, and only the folders
                        // are kept, after the app root.
                        folders.AddRange(ListAllCore(appRoot, null, out result).Where(IsFolder));
                    }
                    // A failed load returns the partial list without caching it, so the next read
                    // tries again. A missing app root with an Ok result caches an empty list.
                    if (result != AppOrCloudInitializationResult.Ok)
                    {
                        return folders;
                    }
                    _folders = folders;
                }
                return _folders;
            }
        }

        private static bool IsFolder(OneDriveFolderEntryInfo entry)
        {
            return entry.Id.Contains("folder");
        }

        private OneDriveFolderEntryInfo FindChildFolder(OneDriveFolderEntryInfo parent, string name, out AppOrCloudInitializationResult result)
        {
            // Lists every child of the parent and looks for an exact, case-sensitive name. The
            // result is null both when the name is absent and when it belongs to a file; only
            // result tells a failed lookup apart.
            var metadata = GetFolderEntryMetadata(parent.Id, name, out result);
            var entry = metadata == null ? null : CreateFolderEntryFromMetadata(metadata, parent);
            return entry != null && IsFolder(entry) ? entry : null;
        }

        /// <summary>
        /// Depth-first, with one request per folder. Every child is listed, but a folder is opened
        /// only when its own path equals or lies under a filter path. With filter
        /// "/CloudClipboard/x", the folder "/CloudClipboard/x/y" is opened, while
        /// "/CloudClipboard/z" is listed but not opened.
        /// </summary>
        private List<OneDriveFolderEntryInfo> ListAllCore(OneDriveFolderEntryInfo folder, IEnumerable<string> filterOnlyPaths, out AppOrCloudInitializationResult result)
        {
            var entries = new List<OneDriveFolderEntryInfo>();
            var children = GetFolderChildren(folder.Id, out result);
            if (children == null)
            {
                return entries;
            }
            foreach (var child in children.Children)
            {
                var entry = CreateFolderEntryFromMetadata(child, folder);
                entries.Add(entry);
                if (IsFolder(entry) && CloudHelper.CheckPathIsSubpathAtLeastOnePathIfPathsNotNull(entry.FullName, filterOnlyPaths))
                {
                    entries.AddRange(ListAllCore(entry, filterOnlyPaths, out result));
                    // Stops at the first failure and returns what it gathered so far, with result
                    // holding that failure.
                    if (result != AppOrCloudInitializationResult.Ok)
                    {
                        break;
                    }
                }
            }
            return entries;
        }

        /// <summary>
        /// Every file and folder below the app's root folder. Uploads made later by this client
        /// are added to the returned list.
        /// </summary>
        public List<OneDriveFolderEntryInfo> ListAll(out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            result = AppOrCloudInitializationResult.Ok;
            // Matches only when CurrentAppRootFolder has the form FullName takes, "/Name".
            // Otherwise the list comes back empty with Ok.
            var appRoot = Folders.FirstOrDefault(f => f.FullName == CurrentAppRootFolder);
            _listedEntries = appRoot == null ? new List<OneDriveFolderEntryInfo>() : ListAllCore(appRoot, filterOnlyPaths, out result);
            return _listedEntries;
        }

        /// <summary>
        /// Returns the folder at the path, creating each missing level.
        /// </summary>
        public OneDriveFolderEntryInfo CreateFolder(string path, out AppOrCloudInitializationResult result)
        {
            return WalkFolders(path, true, out result);
        }

        public OneDriveFolderEntryInfo GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            return WalkFolders(path, false, out result);
        }

        /// <summary>
        /// Starts at the drive root and takes the path one level at a time. Each level is looked up
        /// in Folders first, then fetched, and created when asked. For "/CloudClipboard/a", a
        /// cached "/CloudClipboard" needs no request, and only "a" is looked up. A path with no
        /// parts, such as "/", returns the drive root.
        /// </summary>
        private OneDriveFolderEntryInfo WalkFolders(string path, bool create, out AppOrCloudInitializationResult result)
        {
            var folder = GetDriveRoot(out result);
            foreach (var name in path.GetFolderParts())
            {
                if (folder == null)
                {
                    return null;
                }
                var fullName = folder.FullName + "/" + name;
                var known = Folders.FirstOrDefault(f => f.FullName == fullName);
                if (known != null)
                {
                    folder = known;
                    continue;
                }

                var parent = folder;
                folder = FindChildFolder(parent, name, out result);
                // A folder is created only when the lookup itself succeeded, so a failed lookup is
                // never mistaken for a missing folder. The JSON body with the name is POSTed to
                // the parent's id.
                if (folder == null && create && result == AppOrCloudInitializationResult.Ok)
                {
                    var body = SkyDriveWebHelper.SerializeObjectToJSONString(new { name });
                    var created = Send((string token, out AppOrCloudInitializationResult r) =>
                        SkyDriveWebHelper.ProcessPostRequest<OneDriveFolderEntryMetadata>(GetApiUrl(parent.Id, token), body, SkyDriveWebHelper.RequestContentType.Json, out r), out result);
                    folder = created == null ? null : CreateFolderEntryFromMetadata(created, parent);
                }
                if (folder != null)
                {
                    // Caches the folder it found or created, so later walks through this level
                    // send no request.
                    Folders.Add(folder);
                }
            }
            return folder;
        }

        public OneDriveFolderChildren GetFolderChildren(string folderId, out AppOrCloudInitializationResult result)
        {
            return Get<OneDriveFolderChildren>(folderId + "/files", out result);
        }

        public OneDriveFolderEntryMetadata GetFolderEntryMetadata(string folderId, string name, out AppOrCloudInitializationResult result)
        {
            var children = GetFolderChildren(folderId, out result);
            // The first child with exactly this name is returned, compared ordinally.
            return children == null ? null : children.Children.FirstOrDefault(c => c.name == name);
        }

        public static OneDriveFolderEntryInfo CreateFolderEntryFromMetadata(OneDriveFolderEntryMetadata metadata, OneDriveFolderEntryInfo parent)
        {
            // FullName is the parent's FullName, a slash and the name. ParentId falls back to the
            // parent's id when the service omits parent_id.
            return new OneDriveFolderEntryInfo
            {
                Id = metadata.id,
                Name = metadata.name,
                FullName = parent.FullName + "/" + metadata.name,
                ParentId = metadata.parent_id ?? parent.Id,
                Size = metadata.size,
                LastModified = metadata.client_updated_time
            };
        }

        public bool UploadFile(string folderId, string path, DateTime? modifiedDate, Stream stream, out AppOrCloudInitializationResult result)
        {
            // The name comes from the last path segment and is escaped into the URL:
            // "/CloudClipboard/a b.txt" becomes "a%20b.txt".
            var name = Path.GetFileName(path);
            var uploaded = Send((string token, out AppOrCloudInitializationResult r) =>
                SkyDriveWebHelper.ProcessPutRequest(GetApiUrl(folderId + "/files/" + Uri.EscapeDataString(name), token), stream, "application/octet-stream", out r), out result);
            if (!uploaded)
            {
                return false;
            }

            // Updates the listing only after ListAll has run. It fetches the metadata again to get
            // the new id and size, and a failure there is ignored. The upload still counts as
            // done.
            if (_listedEntries != null)
            {
                AppOrCloudInitializationResult metadataResult;
                var metadata = GetFolderEntryMetadata(folderId, name, out metadataResult);
                // Falls back to the drive root when folderId is not among the cached folders.
                var folder = Folders.FirstOrDefault(f => f.Id == folderId) ?? _driveRoot;
                if (metadata != null && folder != null)
                {
                    // Replaces an earlier entry with the same path, so uploading over a file
                    // leaves one entry for it.
                    _listedEntries.RemoveAll(e => e.FullName == path);
                    _listedEntries.Add(CreateFolderEntryFromMetadata(metadata, folder));
                }
            }
            return true;
        }

        /// <summary>
        /// The service keeps no date of the user's choosing, so it goes into the description.
        /// </summary>
        public bool UpdateFileModifiedDate(string fileId, DateTime? modifiedDate, out AppOrCloudInitializationResult result)
        {
            // The "o" round-trip format keeps the time's kind and its fractions of a second. A
            // null date writes an empty description.
            var data = new { description = modifiedDate.HasValue ? modifiedDate.Value.ToString("o") : "" };
            return Send((string token, out AppOrCloudInitializationResult r) =>
                SkyDriveWebHelper.ProcessPutJSONRequest(GetApiUrl(fileId, token), data, null, out r), out result);
        }

        /// <summary>
        /// The file's content in a stream at position 0.
        /// </summary>
        public Stream DownloadFile(string fileId, out AppOrCloudInitializationResult result)
        {
            return Send((string token, out AppOrCloudInitializationResult r) =>
                SkyDriveWebHelper.ProcessGetTempFileStreamRequest(GetApiUrl(fileId + "/content", token), out r), out result);
        }

        public CloudSpaceInfo GetCloudSpaceInfo(out AppOrCloudInitializationResult result)
        {
            // The used space is passed as Total minus Available, followed by Total. For example,
            // Total 5000 and Available 1200 give 3800 and 5000.
            var quota = Get<Quota>("me/skydrive/quota", out result);
            return quota == null ? null : new CloudSpaceInfo(quota.Total - quota.Available, quota.Total);
        }

        public void DeleteFileSystemEntry(string id, out AppOrCloudInitializationResult result)
        {
            // The delete answers with no value, so the lambda returns true only to satisfy Send,
            // and the outcome travels in r.
            Send((string token, out AppOrCloudInitializationResult r) =>
            {
                SkyDriveWebHelper.ProcessDeleteRequest(GetApiUrl(id, token), out r);
                return true;
            }, out result);
            // The caches change only on Ok, and only entries with this exact id are removed.
            // Entries below a deleted folder stay in them.
            if (result == AppOrCloudInitializationResult.Ok)
            {
                Folders.RemoveAll(f => f.Id == id);
                if (_listedEntries != null)
                {
                    _listedEntries.RemoveAll(e => e.Id == id);
                }
            }
        }
    }
}
