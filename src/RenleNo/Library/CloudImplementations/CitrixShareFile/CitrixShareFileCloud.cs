/*
 * Adapts a ShareFile account to the Cloud interface and keeps everything beneath a fixed
 * /CloudClipboard folder, which is prefixed to each public path. Public operations resolve the
 * rooted path to a ShareFile Item and act on it through the API client. They convert the results
 * to CloudFile or CloudDirectory. On failure they log the error, set InternalError and return null
 * or false instead of throwing. API calls go through wrappers that, on an authentication failure,
 * refresh the token once via the shared TokenManager and repeat the call. Upload, download,
 * single-entry lookup, listing and delete each finish by re-querying the account quota, and the
 * CloudSpaceInfo property serves that quota.
 */
using ShareFile.Api.Client;
using ShareFile.Api.Client.Exceptions;
using ShareFile.Api.Client.FileSystem;
using ShareFile.Api.Client.Requests;
using ShareFile.Api.Client.Security.Authentication.OAuth2;
using ShareFile.Api.Client.Transfers;
using ShareFile.Api.Client.Transfers.Uploaders;
using ShareFile.Api.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RenleNo.BLTypes;
using RenleNo.Storage;
using RenleNo.Utils;
using RenleNo.Utils.IO;

namespace RenleNo.Library.CloudImplementations.CitrixShareFile
{
    public class CitrixShareFileCloud : Cloud
    {
        /// <summary>
        /// Built over this instance in the constructor. Listings use it to decide whether a nested
        /// folder passes the path filter.
        /// </summary>
        private readonly CloudHelper _cloudHelper;

        private ShareFileClient _sfClient;
        private OAuthService _oauthService;
        private ILog _logger;
        private TokenManager _tokenManager;
        /// <summary>
        /// Null until UpdateCloudSpaceInfo first runs. The constructor does not fill it, so
        /// CloudSpaceInfo returns null before any quota-refreshing operation has completed.
        /// </summary>
        private CloudSpaceInfo _cloudSpaceInfo;

        public CloudSettings _cloudSettings;

        /// <summary>
        /// Stores the collaborators as given and makes no network call, so the client and token are
        /// not exercised until the first operation.
        /// </summary>
        public CitrixShareFileCloud(ShareFileClient sfClient, OAuthService oauthService, ILog logger, TokenManager tokenManager, CloudSettings cloudSettings)
        {
            _cloudSettings = cloudSettings;

            _tokenManager = tokenManager;

            _sfClient = sfClient;
            _oauthService = oauthService;
            _logger = logger;

            _cloudHelper = new CloudHelper(this);
        }

        /// <summary>
        /// Reads the current token from the token manager through the ShareFile helper, the same
        /// source that CloudURL uses.
        /// </summary>
        protected OAuthToken GetOAuthToken()
        {
            return CitrixShareFileHelper.GetOAuthTokenFromTokenManager(_tokenManager);
        }

        /// <summary>
        /// Probes the service with a sessions query, wrapped so an expired token is refreshed once.
        /// Any exception, including a failed refresh or retry, is reported as false instead of
        /// propagating.
        /// </summary>
        public bool CheckCloudAccessable()
        {
            try
            {
                ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Sessions.Get());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// A missing item gives null with result Ok, so callers can tell not-found apart from
        /// InternalError. Whatever item sits at the path is wrapped as a directory.
        /// </summary>
        public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                string pathFull = GetPathAppRooted(path);
                result = AppOrCloudInitializationResult.Ok;
                var entry = GetItemByPathCSF(pathFull);
                if (entry == null)
                    return null;

                return ConvertSFItemToCloudDirectory(entry);
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.GetFolder exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// Resolves a rooted path in two requests: the item that Items.Get() returns supplies the
        /// base url, and ByPath then resolves the path relative to it. Any ODataException from
        /// either request becomes null, which callers treat as not found. Other exceptions
        /// propagate.
        /// </summary>
        private Item GetItemByPathCSF(string path)
        {
            try
            {
                var homeFolder = ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.Get());
                if (homeFolder == null)
                    return null;
                return ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.ByPath(homeFolder.url, path));
            }
            catch (ODataException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes a factory rather than a built query. After a WebAuthenticationException the token
        /// is refreshed, a new query is built, and it is executed once more. A second failure of
        /// any kind propagates to the caller.
        /// </summary>
        protected void ExecuteQueryApiTokenExpirationSafe(Func<IQuery> queryFunc)
        {
            try
            {
                var query = queryFunc.Invoke();
                query.Execute();
            }
            catch (WebAuthenticationException ex)
            {
                CitrixShareFileHelper.RefreshToken(_tokenManager, _sfClient, _oauthService);
                var query = queryFunc.Invoke();
                query.Execute();
            }
        }

        /// <summary>
        /// Reruns the whole action after a token refresh, so any work it did before the
        /// authentication failure, such as writing to a stream, is done again.
        /// </summary>
        protected void ExecuteActionApiTokenExpirationSafe(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (WebAuthenticationException ex)
            {
                CitrixShareFileHelper.RefreshToken(_tokenManager, _sfClient, _oauthService);
                action.Invoke();
            }
        }

        /// <summary>
        /// Applies the same single refresh-and-retry as the non-generic overload. It returns
        /// exactly what the successful Execute produced, which may itself be null; on failure it
        /// throws instead of returning the default.
        /// </summary>
        protected T ExecuteQueryApiTokenExpirationSafe<T>(Func<IQuery<T>> queryFunc) where T:class
        {
            T item = default(T);
            try
            {
                var query = queryFunc.Invoke();
                item = query.Execute();
            }
            catch (WebAuthenticationException ex)
            {
                CitrixShareFileHelper.RefreshToken(_tokenManager, _sfClient, _oauthService);
                var query = queryFunc.Invoke();
                item = query.Execute();
            }
            return item;
        }

        /// <summary>
        /// Folder size is not fetched, so directories always carry size 0. The item's
        /// client-modified date becomes the entry date.
        /// </summary>
        protected CloudDirectory ConvertSFItemToCloudDirectory(Item item, CloudDirectoryEntry parentDir = null)
        {
            return new CloudDirectory(item.Id, item.Name, 0, item.ClientModifiedDate, parentDir);
        }

        /// <summary>
        /// Requires FileSizeBytes to be set, because its Value is read unconditionally.
        /// </summary>
        protected CloudFile ConvertSFItemToCloudFile(Item item, CloudDirectoryEntry parentDir = null)
        {
            return new CloudFile(item.Id, item.Name, item.FileSizeBytes.Value, item.ClientModifiedDate, parentDir);
        }

        /// <summary>
        /// Expects a path starting with '/'; for example, '/docs/a.txt' becomes
        /// '/CloudClipboard/docs/a.txt'. An empty path yields the app folder itself.
        /// </summary>
        protected string GetPathAppRooted(string path)
        {
            return "/CloudClipboard" + path;
        }

        /// <summary>
        /// Creates any missing folders along the path and returns the deepest one. Any failure,
        /// including a file occupying a folder's place, becomes InternalError with null.
        /// </summary>
        public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                result = AppOrCloudInitializationResult.Ok;
                string pathRooted = GetPathAppRooted(path);
                var sfFolder = EnsureFolderExistsCSF(pathRooted);
                return ConvertSFItemToCloudDirectory(sfFolder);
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.EnsureFolderExists exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        public void EnsureAppsRenleNoFolderExists()
        {
            EnsureFolderExistsCSF("/CloudClipboard");
        }

        /// <summary>
        /// Walks upward from the full path, dropping one trailing segment per step and pushing its
        /// name, until some ancestor resolves. It then pops the names and creates each folder under
        /// the previous one. Example: for '/CloudClipboard/a/b' with only '/CloudClipboard'
        /// existing, 'b' and then 'a' are pushed, so 'a' is created before 'b'. The stack order is
        /// what makes parents exist before their children.
        /// </summary>
        protected Folder EnsureFolderExistsCSF(string pathRooted)
        {
            var dirsToCreate = new Stack<string>();
            var currentStepLookUpPath = pathRooted;

            Folder currentFoundItem = null;
            while (currentFoundItem == null)
            {
                var item = GetItemByPathCSF(currentStepLookUpPath);
                if (item != null)
                {
                    // Throws InvalidCastException if the item found is not a folder, for example a
                    // file that has the folder's name.
                    currentFoundItem = (Folder)item;
                    break;
                }
                // Not even the home folder was found, so there is nothing to create folders in.
                if (currentStepLookUpPath == "/")
                    throw new DirectoryNotFoundException(pathRooted);
                var folderName = currentStepLookUpPath.Substring(currentStepLookUpPath.LastIndexOf('/') + 1);
                dirsToCreate.Push(folderName);
                // Cutting '/CloudClipboard' at its last '/' leaves an empty string. The next check
                // maps that to '/', so the root is tried before giving up.
                currentStepLookUpPath = currentStepLookUpPath.Substring(0, currentStepLookUpPath.LastIndexOf('/'));
                if (string.IsNullOrEmpty(currentStepLookUpPath))
                    currentStepLookUpPath = "/";
            }

            while (dirsToCreate.Count > 0)
            {
                var folderName = dirsToCreate.Pop();
                // Replace removes the doubled slash produced when the found ancestor is '/'.
                var newPath = (currentStepLookUpPath + "/" + folderName).Replace("//", "/");
                var creationFolder = new Folder();
                creationFolder.Name = folderName;
                // Each new folder is created inside the url of the folder made or found just
                // before it, so the loop never looks paths up again.
                creationFolder = ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.CreateFolder(currentFoundItem.url, creationFolder, false, false));
                currentFoundItem = creationFolder;
                currentStepLookUpPath = newPath;
            }

            return currentFoundItem;
        }

        protected Folder GetFolderCSF(string path)
        {
            Item item = GetItemByPathCSF(path);
            return item as Folder;
        }

        /// <summary>
        /// Splits the rooted path at its last '/' into the parent folder and the file name, and
        /// creates the parent chain first. Overwrite replaces an existing file of the same name.
        /// Any exception makes the method return false with InternalError.
        /// </summary>
        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            try
            {
                result = AppOrCloudInitializationResult.Ok;
                string pathRooted = GetPathAppRooted(path);

                string parentPath = pathRooted.Substring(0, pathRooted.LastIndexOf('/'));

                string fileName = pathRooted.Substring(pathRooted.LastIndexOf('/') + 1);
                Folder parentFolder = EnsureFolderExistsCSF(parentPath);

                UploadSpecificationRequest sfUploadRequest = new UploadSpecificationRequest();
                sfUploadRequest.FileName = fileName;
                sfUploadRequest.Overwrite = true;
                sfUploadRequest.ClientModifiedDateUtc = modifiedDate;
                sfUploadRequest.Parent = parentFolder.url;
                // Length throws NotSupportedException on streams that cannot report it; in that
                // case FileSize is left unset.
                try
                {
                    sfUploadRequest.FileSize = file.Length;
                }
                catch (NotSupportedException ex) { }

                FileUploaderConfig config = new FileUploaderConfig();

                var uploader = _sfClient.GetFileUploader(sfUploadRequest, new PlatformFileStream(file, file.Length, fileName));

                UploadResponse uploadResponse = null;
                // The uploader's response is captured through the closure, because the action
                // wrapper returns nothing.
                ExecuteActionApiTokenExpirationSafe(() =>
                {
                    uploadResponse = uploader.Upload(new Dictionary<string, object>()
                {
                    { "fileName", fileName }
                });
                });
                // The name the server stored is read from the first response entry and looked up
                // in the parent folder. If it differs from the requested name, the item's FileName
                // and Name are set to fileName and the item is updated.
                var firstResponse = uploadResponse.First();

                string itemPath = pathRooted;
                itemPath = itemPath.Substring(0, itemPath.LastIndexOf('/'));
                itemPath = itemPath + "/" + firstResponse.Filename;
                var uploadedFileAsItem = GetItemByPathCSF(itemPath);

                if (uploadedFileAsItem.FileName != fileName)
                {
                    uploadedFileAsItem.FileName = fileName;
                    uploadedFileAsItem.Name = fileName;
                    ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.Update(uploadedFileAsItem.url, uploadedFileAsItem, null, 0, false, true, false));
                }

                UpdateCloudSpaceInfo();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.UploadFile exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return false;
            }
        }

        /// <summary>
        /// A missing item returns null with result Ok. On success the caller receives, and then
        /// owns, the temporary stream holding the content.
        /// </summary>
        public Stream DownloadFile(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                string pathRooted = GetPathAppRooted(path);
                result = AppOrCloudInitializationResult.Ok;
                var item = GetItemByPathCSF(pathRooted);
                if (item == null)
                    return null;

                var downloader = _sfClient.GetFileDownloader(item);

                var tempFile = new TempFileStreamWrapper();

                // A retry after refresh writes into the same temp stream, possibly after partial
                // data. A failed download closes and deletes the temp file.
                try
                {
                    ExecuteActionApiTokenExpirationSafe(() => downloader.DownloadTo(tempFile));
                }
                catch
                {
                    tempFile.Dispose();
                    throw;
                }
                UpdateCloudSpaceInfo();
                return tempFile;
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.DownloadFile exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// ShareFile File items become CloudFile, and every other item kind is treated as a
        /// directory. A missing item gives null with Ok, and the quota refresh runs only when an
        /// item was found.
        /// </summary>
        public CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                string pathRooted = GetPathAppRooted(path);
                result = AppOrCloudInitializationResult.Ok;
                var entry = GetItemByPathCSF(pathRooted);
                if (entry == null)
                    return null;

                CloudFileSystemEntry cloudFSEntry = null;
                if (entry is ShareFile.Api.Models.File)
                    cloudFSEntry = ConvertSFItemToCloudFile(entry);
                else
                    cloudFSEntry = ConvertSFItemToCloudDirectory(entry);
                UpdateCloudSpaceInfo();
                return cloudFSEntry;
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.GetFileSystemEntry exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// A missing folder gives an empty sequence with Ok, while an error gives null, so callers
        /// must handle both. Any option other than TopDirectoryOnly lists recursively.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            try
            {
                string pathRooted = GetPathAppRooted(path);
                result = AppOrCloudInitializationResult.Ok;
                Folder folder = GetFolderCSF(pathRooted);
                if (folder == null)
                    return Enumerable.Empty<CloudFileSystemEntry>();

                CloudDirectoryEntry cloudFSEntry = ConvertSFItemToCloudDirectory(folder);
                List<CloudFileSystemEntry> allResultEntries = new List<CloudFileSystemEntry>();
                // useNullParentCloudDir gives the direct children no parent and skips the filter
                // check at this level. Recursive calls fall back to the default false, so the
                // filter applies below the top folder.
                var children = GetChildrenCloudFSEntries(cloudFSEntry, folder, recursive: (searchOption != CloudSearchOption.TopDirectoryOnly), filterOnlyPaths: filterOnlyPaths, useNullParentCloudDir: true);
                allResultEntries.AddRange(children);
                UpdateCloudSpaceInfo();
                return allResultEntries;
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.GetFileSystemEntries exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// Issues one GetChildren request per visited folder and returns entries depth-first, with
        /// each folder followed immediately by all its descendants. A nested folder that fails the
        /// CloudHelper path-filter check is still listed by its parent, but its children are not
        /// requested.
        /// </summary>
        protected IEnumerable<CloudFileSystemEntry> GetChildrenCloudFSEntries(CloudDirectoryEntry cloudDir, Folder folder, bool recursive = false, IEnumerable<string> filterOnlyPaths = null, bool useNullParentCloudDir = false)
        {
            if(!useNullParentCloudDir && !_cloudHelper.CheckDirectoryIsSubpathAtLeastOnePathIfPathsNotNull(cloudDir, filterOnlyPaths))
            {
                return Enumerable.Empty<CloudFileSystemEntry>();
            }
            var children = ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.GetChildren(folder.url));
            List<CloudFileSystemEntry> currentEntries = new List<CloudFileSystemEntry>();
            foreach (var child in children.Feed)
            {
                CloudDirectoryEntry childCloudFSEntryParent = useNullParentCloudDir ? null : cloudDir;
                if (child is ShareFile.Api.Models.Folder)
                {
                    CloudDirectory childCloudFSEntry = ConvertSFItemToCloudDirectory(child, childCloudFSEntryParent);
                    currentEntries.Add(childCloudFSEntry);
                    ShareFile.Api.Models.Folder childFolder = (ShareFile.Api.Models.Folder)child;
                    if (recursive)
                    {
                        // Nested calls pass childCloudFSEntry as the parent, so entries below the
                        // top level link back to their folder.
                        var nestedSubEntries = GetChildrenCloudFSEntries(childCloudFSEntry, childFolder, recursive, filterOnlyPaths);
                        currentEntries.AddRange(nestedSubEntries);
                    }
                }
                else
                {
                    CloudFile childcloudFSEntry = ConvertSFItemToCloudFile(child, childCloudFSEntryParent);
                    currentEntries.Add(childcloudFSEntry);
                }
            }

            return currentEntries;
        }

        /// <summary>
        /// A path that resolves to nothing is a no-op with result Ok. Only an actual delete
        /// triggers the quota refresh.
        /// </summary>
        public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                string pathRooted = GetPathAppRooted(path);
                result = AppOrCloudInitializationResult.Ok;
                var itemToDel = GetItemByPathCSF(pathRooted);
                if (itemToDel == null)
                    return;
                ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Items.Delete(itemToDel.url, false, false));
                UpdateCloudSpaceInfo();
            }
            catch (Exception ex)
            {
                _logger.Log("CitrixShareFileCloud.DeleteFileSystemEntry exception: {0}", ex);
                result = AppOrCloudInitializationResult.InternalError;
            }
        }

        /// <summary>
        /// Converts the plan quota to bytes. The total is StorageQuotaLimitGB times 1024 cubed, and
        /// used is the total times StorageQuotaPercent/100, computed in float. Example: 10 GB at 25
        /// percent gives a total of 10737418240 and used 2684354560. If either value is absent,
        /// fixed values are stored instead. Throws InvalidCastException if the returned user is not
        /// an AccountUser.
        /// </summary>
        protected void UpdateCloudSpaceInfo()
        {
            var accountUser = ExecuteQueryApiTokenExpirationSafe(() => _sfClient.Users.Get().Expand("Info.PlanFeatures").Select("StorageQuotaLimitGB").Select("StorageQuotaPercent"));
            var accountUserInfo = (AccountUser)accountUser;

            if (accountUserInfo.StorageQuotaLimitGB != null /* In GB */
                && accountUserInfo.StorageQuotaPercent != null /* In precent */)
            {
                long total = accountUserInfo.StorageQuotaLimitGB.Value * 1024L * 1024L * 1024L;
                long used = (long)(((float)total) * ((float)accountUserInfo.StorageQuotaPercent.Value / 100.0F));
                _cloudSpaceInfo = new CloudSpaceInfo(used, total);
            }
            else /* Fail Saif */
            {
                _cloudSpaceInfo = new CloudSpaceInfo(1014, 1028196);
            }
        }

        /// <summary>
        /// Returns the last quota snapshot and never sends a request itself.
        /// </summary>
        public CloudSpaceInfo CloudSpaceInfo
        {
            get
            {
                return _cloudSpaceInfo;
            }
        }

        /// <summary>
        /// Reads the token's Subdomain on every access and builds the account's address as that
        /// subdomain under sharefile.com.
        /// </summary>
        public string CloudURL
        {
            get
            {
                var token = CitrixShareFileHelper.GetOAuthTokenFromTokenManager(_tokenManager);
                var spDomain = token.Subdomain;
                return $"https://{spDomain}.sharefile.com";
            }
        }
    }
}
