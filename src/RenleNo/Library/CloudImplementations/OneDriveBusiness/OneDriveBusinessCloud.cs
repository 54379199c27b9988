/*
 * Maps a path-based clipboard storage interface onto a SharePoint document library through the
 * client object model, with every path rooted under a fixed application folder inside the
 * "Documents" list. A ClientContext and the account and company names must be set before use,
 * because the lookups read them from shared fields to build server-relative URLs. SetClientContext
 * also ensures that the root folder exists. Each public operation catches its own exceptions and
 * reports the outcome through an out result, raising Unauthorized when the failure looks like an
 * HTTP 401. Most operations also refresh the cached storage figures after their SharePoint work.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;

using RenleNo.Utils.IO;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using System.Web.UI;

namespace RenleNo.Library.CloudImplementations.OneDriveBusiness
{
    public class OneDriveBusinessCloud : Cloud
    {
        /// <summary>
        /// Every incoming path is prefixed with this by GetAppFolderRelativePath, so callers pass
        /// paths relative to this folder and never touch the rest of the library.
        /// </summary>
        private const string AppRootPath = "/CloudClipboard";

        /// <summary>
        /// Used by GetServerRelativeUrlForPath with each dot replaced by an underscore; it must be
        /// set before any URL-based lookup, or the Replace call throws.
        /// </summary>
        private string _accountOnMicrosoft;
        public string AccountOnMicrosoft
        {
            get { return _accountOnMicrosoft; }
            set { _accountOnMicrosoft = value; }
        }

        /// <summary>
        /// Inserted unchanged into the personal-site segment of every server-relative URL, next to
        /// the account name.
        /// </summary>
        private string _companyOnMicrosoft;
        public string CompanyOnMicrosoft
        {
            get { return _companyOnMicrosoft; }
            set { _companyOnMicrosoft = value; }
        }


        private CloudSettings _cloudSettings;
        public CloudSettings CloudSettings
        {
            get { return _cloudSettings; }
            set { _cloudSettings = value; }
        }

        /// <summary>
        /// Built around this instance; it is used only to decide whether a recursive listing
        /// descends into a subfolder.
        /// </summary>
        private readonly CloudHelper _cloudHelper;
        private readonly RenleNo.Utils.ILog _logger;

        public OneDriveBusinessCloud(RenleNo.Utils.ILog logger)
        {
            this._logger = logger;
            this._cloudHelper = new CloudHelper(this);
        }
        
        /// <summary>
        /// The title by which the document library is looked up, created when missing, and used as
        /// the first URL segment after the personal-site prefix.
        /// </summary>
        private const string DocumentsListTitle = "Documents";

        /// <summary>
        /// Finds a folder by comparing its UniqueId string with folderId during the breadth-first
        /// search of the whole application tree, so its cost grows with the number of folders and
        /// files.
        /// </summary>
        protected Folder GetFolderForIdSP(ClientContext context, string folderId)
        {
            ClientObject clientObject = GetClientObjectForPredicateSP(context, f => (f is Folder && ((Folder)f).UniqueId.ToString() == folderId));
            return clientObject as Folder;
        }

        /// <summary>
        /// Looks the folder up directly by its server-relative URL in one round trip; a
        /// ServerException from ExecuteQuery, such as a missing folder, becomes null instead of
        /// propagating.
        /// </summary>
        protected Folder GetFolderForPathSP(ClientContext context, string folderPath)
        {
            string serverRelativeUrl = GetServerRelativeUrlForPath(folderPath);
            Folder folder = _clientContext.Web.GetFolderByServerRelativeUrl(serverRelativeUrl);
            context.Load(folder);
            try
            {
                context.ExecuteQuery();
                return folder;
            }
            catch(ServerException)
            {
                return null;
            }
        }

        /// <summary>
        /// Does the same as the URL-based folder lookup for a file: it takes one round trip, and a
        /// ServerException yields null.
        /// </summary>
        protected Microsoft.SharePoint.Client.File GetFileForPathSP(ClientContext context, string filePath)
        {
            string serverRelativeUrl = GetServerRelativeUrlForPath(filePath);
            Microsoft.SharePoint.Client.File fileSp = _clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
            context.Load(fileSp);
            try
            {
                context.ExecuteQuery();
                return fileSp;
            }
            catch (ServerException)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the path one segment at a time instead of by URL, and can create missing segments
        /// when ensureFolderExists is true; each level costs one round trip to load the child
        /// folders.
        /// </summary>
        protected Folder GetFolderForPathSP(ClientContext context, string folderPath, bool ensureFolderExists = false)
        {
            string trimmedFolderPath = GetAppFolderRelativePath(folderPath);
            // For example, "/a/b/" becomes "/CloudClipboard/a/b" and then the tokens
            // "CloudClipboard", "a" and "b"; the first token is resolved among the list's
            // top-level items, and the rest are resolved among child folders.
            string[] allPathTokens = trimmedFolderPath.Trim('/').Split('/');

            Folder prevFolder = null;
            Folder currFolder = null;
            for (int i = 0; i < allPathTokens.Length; ++i)
            {
                var currPathToken = allPathTokens[i];
                // prevFolder is set only on the first token and never cleared, so this branch runs
                // just once; a null result here ends the walk with null through the check below.
                if (prevFolder == null)
                {
                    // Set the root folder.
                    prevFolder = GetFolderFromDocumentsListSP(context, currPathToken, ensureFolderExists);
                    currFolder = prevFolder;
                }
                else
                {
                    // Get more folders.
                    var childrenFolders = currFolder.Folders;
                    context.Load(childrenFolders);
                    context.ExecuteQuery();

                    var every = from f in childrenFolders
                                where f.Name == currPathToken
                                select f;
                    Folder foundFolder = every.FirstOrDefault();

                    if (foundFolder == null)
                    {
                        if (ensureFolderExists)
                        {
                            // For tokens "CloudClipboard", "a", "b" at i = 1, currPath is
                            // "CloudClipboard/a", which CreateFolder builds segment by segment
                            // from the library's root folder.
                            var currPath = string.Join("/", allPathTokens.Take(i + 1));                            
                            foundFolder = CreateFolder(_clientContext.Web, DocumentsListTitle, currPath);
                        }
                    }

                    currFolder = foundFolder;
                }

                if (currFolder == null)
                {
                    // Trully not found.
                    return null;
                }
            }
            return currFolder;
        }

        /// <summary>
        /// Tries the path as a file URL first and then as a folder URL, which takes two round trips
        /// when the path is a folder; it returns null when neither exists.
        /// </summary>
        protected ClientObject GetClientObjectForPathSP(ClientContext context, string path)
        {
            Microsoft.SharePoint.Client.File fileSP = GetFileForPathSP(context, path);
            if (fileSP != null)
            {
                return fileSP;
            }
            return GetFolderForPathSP(context, path);
        }

        /// <summary>
        /// Follows the same segment walk as the folder overload, but it also checks files at each
        /// level below the first token.
        /// </summary>
        protected ClientObject GetClientObjectForPathSP(ClientContext context, string path, bool ensureFolderExists = false)
        {
            string trimmedFolderPath = GetAppFolderRelativePath(path);
            string[] allPathTokens = trimmedFolderPath.Trim('/').Split('/');

            Folder prevFolder = null;
            Folder currFolder = null;
            for (int i = 0; i < allPathTokens.Length; ++i)
            {
                var currPathToken = allPathTokens[i];
                if (prevFolder == null)
                {
                    // Set the root folder.
                    prevFolder = GetFolderFromDocumentsListSP(context, currPathToken, ensureFolderExists);
                    currFolder = prevFolder;
                }
                else
                {
                    // Get more files in the folder.
                    var childrenFiles = currFolder.Files;
                    context.Load(childrenFiles);
                    context.ExecuteQuery();

                    var everyFile = from f in childrenFiles
                                    where f.Name == currPathToken
                                    select f;

                    // A file whose name matches the current token is returned at once, before any
                    // child folder of that name is considered.
                    Microsoft.SharePoint.Client.File foundFile = everyFile.FirstOrDefault();
                    if (foundFile != null)
                    {
                        return foundFile;
                    }

                    // Get more folders.
                    var childrenFolders = currFolder.Folders;
                    context.Load(childrenFolders);
                    context.ExecuteQuery();

                    var every = from f in childrenFolders
                                where f.Name == currPathToken
                                select f;
                    Folder foundFolder = every.FirstOrDefault();

                    if (foundFolder == null)
                    {
                        if (ensureFolderExists)
                        {
                            var currPath = string.Join("/", allPathTokens.Take(i + 1));
                            foundFolder = CreateFolder(_clientContext.Web, DocumentsListTitle, currPath);
                        }
                    }

                    currFolder = foundFolder;
                }

                if (currFolder == null)
                {
                    // Trully not found.
                    return null;
                }
            }
            return currFolder;
        }

        /// <summary>
        /// Resolves the list by title and creates each segment of fullFolderUrl under the list's
        /// root folder; a null or empty URL is rejected before any server call.
        /// </summary>
        public Folder CreateFolder(Web web, string listTitle, string fullFolderUrl)
        {
            if (string.IsNullOrEmpty(fullFolderUrl))
            {
                throw new ArgumentNullException("fullFolderUrl");
            }

            List documentsListSP = _clientContext.Web.Lists.GetByTitle(listTitle);
            return CreateFolderInternal(web, documentsListSP.RootFolder, fullFolderUrl);
        }

        /// <summary>
        /// Handles one segment per call and then recurses on the rest. For example, "a/b/c" adds
        /// "a" under parentFolder, then "b" under "a", then "c", and returns "c". Each level runs
        /// its own ExecuteQuery before the next level is added. Empty segments from doubled or edge
        /// slashes are dropped by RemoveEmptyEntries.
        /// </summary>
        private Folder CreateFolderInternal(Web web, Folder parentFolder, string fullFolderUrl)
        {
            string[] parts = fullFolderUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string folderUrl = parts[0];
            Folder curFolder = parentFolder.Folders.Add(folderUrl);
            _clientContext.Load(curFolder);
            _clientContext.ExecuteQuery();
            if (parts.Length > 1)
            {
                var subFolderUrl = string.Join("/", parts, 1, parts.Length - 1);
                return CreateFolderInternal(web, curFolder, subFolderUrl);
            }

            return curFolder;
        }

        /// <summary>
        /// Searches the application tree breadth-first and returns the first file or folder the
        /// predicate accepts, or null when the root folder or any match is missing.
        /// </summary>
        protected ClientObject GetClientObjectForPredicateSP(ClientContext context, Func<ClientObject, bool> predicateFunc)
        {
            Folder rootFolder = GetFolderForPathSP(context, AppRootPath);
            if (rootFolder == null)
            {
                return null;
            }

            LinkedList<ClientObject> clientObjectsLinked = new LinkedList<ClientObject>();
            List<ClientObject> rootChildren = GetFolderChildrenSP(rootFolder);
            rootChildren.ForEach(co => clientObjectsLinked.AddLast(co));

            // The loop walks the list by node links rather than with foreach, so children appended
            // during the walk are still visited; a foreach enumerator would throw once the list
            // changes.
            for (var currLink = clientObjectsLinked.First; currLink != null; currLink = currLink.Next)
            {
                ClientObject co = currLink.Value;
                if (predicateFunc(co))
                {
                    return co;
                }

                if (co is Folder)
                {
                    rootFolder = co as Folder;
                    List<ClientObject> folderChildren = GetFolderChildrenSP(rootFolder);
                    folderChildren.ForEach(cco => clientObjectsLinked.AddLast(cco));
                }
            }

            return null;
        }

        /// <summary>
        /// Returns subfolders first and then files, in two round trips, so callers see folders
        /// ahead of files at each level.
        /// </summary>
        protected List<ClientObject> GetFolderChildrenSP(Folder folder)
        {
            var foundObjects = new List<ClientObject>();
            _clientContext.Load(folder.Folders);
            _clientContext.ExecuteQuery();
            foreach (Folder currFolder in folder.Folders)
            {
                // Entries with Exists false are left out, so only objects the server reports as
                // present are returned.
                if (currFolder.Exists)
                {
                    foundObjects.Add(currFolder);
                }                
            }

            _clientContext.Load(folder.Files);
            _clientContext.ExecuteQuery();
            foreach (Microsoft.SharePoint.Client.File currFile in folder.Files)
            {
                if (currFile.Exists)
                {
                    foundObjects.Add(currFile);
                }                
            }
            return foundObjects;
        }

        /// <summary>
        /// Scans all items of the Documents list for a folder named folderName, loading each item's
        /// folder in its own round trip. With ensureFolderExists, a missing folder is created as a
        /// folder-type list item, and the loop rescans to return the new folder. Without it, the
        /// loop ends with null.
        /// </summary>
        protected Folder GetFolderFromDocumentsListSP(ClientContext context, string folderName, bool ensureFolderExists = false)
        {
            while (true)
            {
                ListItemCollection listItemsSP = GetDocumentsListItemsSP(context);

                foreach (ListItem item in listItemsSP)
                {
                    Folder folder = item.Folder;
                    _clientContext.Load(folder);
                    _clientContext.ExecuteQuery();

                    // Reading a property that was not loaded throws in the client object model, so
                    // items whose folder carries no Name are skipped by this check.
                    bool isNameAvailable = folder.IsPropertyAvailable("Name");
                    if (isNameAvailable && folder.Name == folderName)
                    {
                        return folder;
                    }
                }

                // AddItem uses _documentsListSP, which GetDocumentsListItemsSP sets at the top of
                // this same iteration, so this call order must be kept.
                if (ensureFolderExists)
                {
                    var itemInfo = new ListItemCreationInformation();
                    itemInfo.LeafName = folderName;
                    itemInfo.UnderlyingObjectType = FileSystemObjectType.Folder;

                    ListItem newFolderListItem = _documentsListSP.AddItem(itemInfo);
                    newFolderListItem["Title"] = folderName;
                    newFolderListItem.Update();
                    context.ExecuteQuery();
                    continue;
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Returns every item of the Documents list and creates the list as a document library when
        /// it cannot be fetched.
        /// </summary>
        private ListItemCollection GetDocumentsListItemsSP(ClientContext context)
        {

            List listSP = context.Web.Lists.GetByTitle(DocumentsListTitle);
            // ExecuteQuery on a list title that does not exist raises ServerException, and that
            // exception is the signal to create the library below.
            try
            {
                context.ExecuteQuery();
            }
            catch (ServerException)
            {
                listSP = null;
            }

            if (listSP == null)
            {
                var info = new ListCreationInformation();
                info.TemplateType = (int)ListTemplateType.DocumentLibrary;
                info.Title = DocumentsListTitle;
                listSP = context.Web.Lists.Add(info);
                listSP.Update();
                _clientContext.ExecuteQuery();
            }

            // This is stored for GetFolderFromDocumentsListSP, which adds new folder items to this
            // list right after the scan.
            _documentsListSP = listSP;
            // All items, not a first page, so the folder is found however many items come first.
            CamlQuery query = CamlQuery.CreateAllItemsQuery();
            ListItemCollection items = listSP.GetItems(query);
            context.Load(items);
            context.ExecuteQuery();
            return items;
        }

        /// <summary>
        /// Every SharePoint call in the class goes through this context, including methods that
        /// receive a context parameter, so it must be set before any operation runs.
        /// </summary>
        private ClientContext _clientContext;
        public ClientContext ClientContext
        {
            get { return _clientContext; }
            set { _clientContext = value; }
        }

        private List _documentsListSP;

        /// <summary>
        /// Setting the context here, rather than through the property, also creates the application
        /// root folder when it is missing, which costs server round trips.
        /// </summary>
        public void SetClientContext(ClientContext clientContext)
        {
            this._clientContext = clientContext;
            InitAppRootFolderIfNotExistsSP();
        }

        /// <summary>
        /// "/" resolves to the application root itself. The URL lookup is tried first, and the
        /// segment walk with creation runs only when that lookup returns null.
        /// </summary>
        protected void InitAppRootFolderIfNotExistsSP()
        {
            Folder appRootFolder = GetFolderForPathSP(_clientContext, "/");
            if (appRootFolder == null)
            {
                appRootFolder = GetFolderForPathSP(_clientContext, "/", true);
            }
        }

        /// <summary>
        /// Prefixes paths that lack the application root and drops trailing slashes. For example,
        /// "/a/b/" gives "/CloudClipboard/a/b", and "/" gives "/CloudClipboard". Because prefixed
        /// paths pass through unchanged, applying the method twice is harmless. A null path throws.
        /// </summary>
        protected string GetAppFolderRelativePath(string path)
        {
            string appRootedPath = path.StartsWith(AppRootPath) ? path : AppRootPath + path;
            return appRootedPath.TrimEnd('/');
        }

        /// <summary>
        /// Uses the folder's UniqueId string as the entry id and reports a size of 0 for every
        /// directory.
        /// </summary>
        protected CloudDirectory ConvertSPFolderToCloudDirectory(Folder folderSP, CloudDirectoryEntry parent = null)
        {
            return new CloudDirectory(folderSP.UniqueId.ToString(), folderSP.Name, 0, folderSP.TimeLastModified, parent);
        }

        /// <summary>
        /// Copies the id, name, byte length and last-modified time of the SharePoint file into the
        /// cloud file entry.
        /// </summary>
        protected CloudFile ConvertSPFileToCloudFile(Microsoft.SharePoint.Client.File fileSP, CloudDirectoryEntry parent = null)
        {
            return new CloudFile(fileSP.UniqueId.ToString(), fileSP.Name, fileSP.Length, fileSP.TimeLastModified, parent);
        }

        /// <summary>
        /// Replaces the cached CloudSpaceInfo with the site's current usage, at the cost of one
        /// round trip per call.
        /// </summary>
        protected void UpdateCloudSpaceInfo()
        {
            _clientContext.Load(_clientContext.Site, s => s.Usage);
            _clientContext.ExecuteQuery();

            long usedStorageInBytes = _clientContext.Site.Usage.Storage;
            double storageUsedInPercent = _clientContext.Site.Usage.StoragePercentageUsed;
            // Total storage is the used bytes divided by the usage fraction. For example, 250
            // bytes at 0.25 gives 1000. A zero fraction yields long.MaxValue, which avoids
            // dividing by zero.
            long totalStorage = storageUsedInPercent == 0 ? long.MaxValue : (long)(usedStorageInBytes / storageUsedInPercent);

            _cloudSpaceInfo = new BLTypes.CloudSpaceInfo(usedStorageInBytes, totalStorage);
        }

        /// <summary>
        /// A missing folder returns null with result Ok, so callers can tell "not found" from a
        /// failure, which returns null with an error result.
        /// </summary>
        public CloudDirectoryEntry GetFolder(string path, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                UpdateCloudSpaceInfo();
                var folderSP = GetFolderForPathSP(_clientContext, path);
                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;
                if (folderSP == null)
                {
                    return null;
                }
                return ConvertSPFolderToCloudDirectory(folderSP, null);
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.GetFolder exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return null;
            }
        }

        /// <summary>
        /// Creates any missing segments along the path. If the walk still yields null, the
        /// conversion throws, and the catch reports InternalError.
        /// </summary>
        public CloudDirectoryEntry EnsureFolderExists(string path, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                var folderSP = GetFolderForPathSP(_clientContext, path, true);
                CloudDirectory folder = ConvertSPFolderToCloudDirectory(folderSP, null);
                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;
                UpdateCloudSpaceInfo();
                return folder;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.EnsureFolderExists exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return null;
            }
        }

        /// <summary>
        /// The parent folder chain is created before the upload because the bytes are written
        /// straight to a server-relative URL.
        /// </summary>
        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;
                string trimmedRelativePath = GetAppFolderRelativePath(path);
                // For example, "/a/b.txt" becomes "/CloudClipboard/a/b.txt", and the parent is
                // "/CloudClipboard/a"; a top-level file such as "/b.txt" has "/CloudClipboard" as
                // its parent.
                string parentPath = trimmedRelativePath.Substring(0, trimmedRelativePath.LastIndexOf('/'));
                var folderSP = GetFolderForPathSP(_clientContext, parentPath, true);
                var serverRelativeUrl = GetServerRelativeUrlForPath(trimmedRelativePath);
                // The final argument true overwrites an existing file at that URL.
                Microsoft.SharePoint.Client.File.SaveBinaryDirect(_clientContext, serverRelativeUrl, file, true);

                UpdateCloudSpaceInfo();

                return true;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.UploadFile exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return false;
            }
        }

        /// <summary>
        /// Detects authorization failures only by the WebException message containing both "401"
        /// and "Unauthorized". It then raises Unauthorized and changes the caller's InternalError
        /// into AuthenticationException; any other exception leaves result as it was.
        /// </summary>
        protected void HandleWebUnauthorizedException(Exception ex, ref RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            if (ex is System.Net.WebException)
            {
                var webEx = ex as System.Net.WebException;
                if (webEx.Message.Contains("401") 
                    && webEx.Message.Contains("Unauthorized"))
                {
                    if (this.Unauthorized != null)
                    {
                        this.Unauthorized(this);
                    }
                    result = RenleNo.Utils.AppOrCloudInitializationResult.AuthenticationException;
                }
            }
        }

        /// <summary>
        /// For example, account "user.name", company "corp" and path "/x.txt" give
        /// "/personal/user_name_corp_onmicrosoft_com/Documents/CloudClipboard/x.txt".
        /// </summary>
        private string GetServerRelativeUrlForPath(string path)
        {
            string currPath = GetAppFolderRelativePath(path);
            string microsoftAccount = string.Format("/personal/{0}_{1}_onmicrosoft_com", _accountOnMicrosoft.Replace('.', '_'), _companyOnMicrosoft);
            return microsoftAccount + "/" + DocumentsListTitle + currPath;
        }

        /// <summary>
        /// Checks that the file exists before the binary download and returns null with result Ok
        /// when it does not. Otherwise it returns a stream over a local copy, and the caller owns
        /// and disposes that stream.
        /// </summary>
        public Stream DownloadFile(string path, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                UpdateCloudSpaceInfo();

                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;

                string trimmedRelativePath = GetAppFolderRelativePath(path);
                var fileSP = GetFileForPathSP(_clientContext, trimmedRelativePath);
                if (fileSP == null)
                {
                    return null;
                }
                string relativeUrl = GetServerRelativeUrlForPath(trimmedRelativePath);
                FileInformation fileInfo = Microsoft.SharePoint.Client.File.OpenBinaryDirect(_clientContext, relativeUrl);
                var stream = new TempFileStreamWrapper();
                // The response stream is closed after the copy; on a failed copy the temporary file
                // is closed and deleted too.
                using (var responseStream = fileInfo.Stream)
                {
                    try
                    {
                        responseStream.CopyTo(stream);
                    }
                    catch
                    {
                        stream.Dispose();
                        throw;
                    }
                }
                // The copy leaves the position at the end, so rewinding lets the caller read from
                // the first byte.
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.DownloadFile exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return null;
            }
        }

        /// <summary>
        /// Resolves the path as a file first and then as a folder, and returns null with Ok when
        /// neither exists.
        /// </summary>
        public CloudFileSystemEntry GetFileSystemEntry(string path, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                UpdateCloudSpaceInfo();

                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;

                ClientObject clientObjectSP = GetClientObjectForPathSP(_clientContext, path);
                if (clientObjectSP is Microsoft.SharePoint.Client.File)
                {
                    var fileSP = clientObjectSP as Microsoft.SharePoint.Client.File;
                    if (fileSP == null)
                    {
                        return null;
                    }
                    return ConvertSPFileToCloudFile(fileSP);
                }

                var folderSP = clientObjectSP as Folder;
                if (folderSP == null)
                {
                    return null;
                }
                return ConvertSPFolderToCloudDirectory(folderSP);
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.GetFileSystemEntry exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return null;
            }
        }

        /// <summary>
        /// Lists the children of the folder at path, or its whole subtree for AllDirectories, and
        /// returns null with Ok when the folder is missing.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out RenleNo.Utils.AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
        {
            try
            {
                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;

                string trimmedRelativePath = GetAppFolderRelativePath(path);
                Folder folderSP = GetFolderForPathSP(_clientContext, trimmedRelativePath);
                if (folderSP == null)
                {
                    return null;
                }

                CloudDirectory startCloudFolder = ConvertSPFolderToCloudDirectory(folderSP, null);
                var cloudEntries = new List<CloudFileSystemEntry>();
                // ignoreParent is true here, so direct children carry a null parent instead of the
                // starting directory.
                GetFileSystemEntriesCore(folderSP, startCloudFolder, cloudEntries, searchOption == CloudSearchOption.AllDirectories, filterOnlyPaths, true);
                UpdateCloudSpaceInfo();
                return cloudEntries;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.GetFileSystemEntries exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
                return null;
            }
        }

        /// <summary>
        /// Appends entries to cloudEntries depth-first, with each subfolder's contents following
        /// the subfolder entry itself.
        /// </summary>
        protected void GetFileSystemEntriesCore(Folder folderSP, CloudDirectoryEntry startCloudDir, List<CloudFileSystemEntry> cloudEntries, bool recursive = false, IEnumerable<string> filterOnlyPaths = null, bool ignoreParent = false)
        {
            List<ClientObject> childrenSP = GetFolderChildrenSP(folderSP);
            // Below the top level, each entry points at the CloudDirectory made for its containing
            // folder.
            CloudDirectoryEntry itemParent = !ignoreParent ? startCloudDir : null;
            foreach (ClientObject obj in childrenSP)
            {
                if (obj is Microsoft.SharePoint.Client.File)
                {
                    var fileSP = obj as Microsoft.SharePoint.Client.File;
                    CloudFile cloudFile = ConvertSPFileToCloudFile(fileSP, itemParent);
                    cloudEntries.Add(cloudFile);
                }
                else if (obj is Folder)
                {
                    var subFolderSP = obj as Folder;
                    CloudDirectory cloudFolder = ConvertSPFolderToCloudDirectory(subFolderSP, itemParent);
                    cloudEntries.Add(cloudFolder);

                    if (recursive 
                        && _cloudHelper.CheckDirectoryIsSubpathAtLeastOnePathIfPathsNotNull(cloudFolder, filterOnlyPaths))
                    {
                        // The path filter is checked only for first-level subfolders; deeper calls
                        // pass null, so whole matching subtrees are listed.
                        GetFileSystemEntriesCore(subFolderSP, cloudFolder, cloudEntries, recursive, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes whichever file or folder the path resolves to. A path that resolves to nothing
        /// sends no delete and still reports Ok.
        /// </summary>
        public void DeleteFileSystemEntry(string path, out RenleNo.Utils.AppOrCloudInitializationResult result)
        {
            try
            {
                string trimmedRelativePath = GetAppFolderRelativePath(path);
                ClientObject clientObject = GetClientObjectForPathSP(_clientContext, trimmedRelativePath);
                if (clientObject != null)
                {
                    var fileSP = clientObject as Microsoft.SharePoint.Client.File;
                    if (fileSP != null)
                    {
                        fileSP.DeleteObject();
                    }
                    else
                    {
                        var folderSP = clientObject as Folder;
                        if (folderSP != null)
                        {
                            folderSP.DeleteObject();
                        }
                    }

                    // DeleteObject only queues the deletion, and the server applies it on this
                    // ExecuteQuery.
                    _clientContext.ExecuteQuery();
                }

                UpdateCloudSpaceInfo();

                result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.DeleteFileSystemEntry exception: {0}", ex);
                result = RenleNo.Utils.AppOrCloudInitializationResult.InternalError;
                HandleWebUnauthorizedException(ex, ref result);
            }
        }

        private readonly string RedirectURL = "http://www.cloud-vendor.example/cloud";
        private readonly string ClientId = "YOUR_CLIENT_ID";
        private readonly string ClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Raised from HandleWebUnauthorizedException whenever an operation fails with a 401
        /// WebException.
        /// </summary>
        public event Action<OneDriveBusinessCloud> Unauthorized;

        /// <summary>
        /// Holds null until UpdateCloudSpaceInfo first runs, and afterwards keeps the figures from
        /// the most recent call.
        /// </summary>
        private RenleNo.BLTypes.CloudSpaceInfo _cloudSpaceInfo;
        public RenleNo.BLTypes.CloudSpaceInfo CloudSpaceInfo { get { return this._cloudSpaceInfo; } }
        public string CloudURL { get; set; }

        /// <summary>
        /// The URL lookup turns ServerException into null, so a missing root folder still counts as
        /// reachable; only other exceptions, such as a WebException, give false. The local result
        /// is used only so that a 401 still raises Unauthorized.
        /// </summary>
        public bool CheckCloudAccessable()
        {
            RenleNo.Utils.AppOrCloudInitializationResult result = RenleNo.Utils.AppOrCloudInitializationResult.Ok;
            try
            {
                this.GetFolderForPathSP(_clientContext, "/");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log("OneDriveBusinessCloud.CheckCloudAccessable exception: {0}", ex);
                this.HandleWebUnauthorizedException(ex, ref result);
                return false;
            }
        }
    }
}
