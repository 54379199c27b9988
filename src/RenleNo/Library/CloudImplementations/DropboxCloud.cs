/*
 * Provides file and folder storage on Dropbox under a fixed /CloudClipboard folder. It uses a
 * SharpBox CloudStorage for folder, upload, download, delete and account calls, and signed HTTP
 * POSTs to the /delta endpoint for change listings. Public methods turn caller paths into rooted
 * paths, resolve folders from the storage root, and report outcomes through an
 * AppOrCloudInitializationResult out parameter, catching library exceptions and mapping them to
 * result codes. Delta calls share a cursor and an accumulated path-to-metadata map kept in fields,
 * so each call fetches only the pages after the stored cursor. Quota figures are cached under a
 * lock and refreshed at construction and after uploads.
 */
using AppLimit.CloudComputing.SharpBox;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;
using AppLimit.CloudComputing.SharpBox.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RenleNo.BLTypes;
using RenleNo.Utils;
using RenleNo.Utils.Web;
using Newtonsoft.Json;
using RenleNo.Library.CloudImplementations.Dropbox;
using System.Reflection;
using System.Threading;
using RenleNo.UsageAnalytics;

namespace RenleNo.Library.CloudImplementations
{
    public class DropboxCloud : Cloud
    {
        /// <summary>
        /// Base for signed API calls; ProcessWebPostStringRequest appends method paths such as
        /// /delta to it unless the caller passes another apiUrl.
        /// </summary>
        private const string BaseAPIUrl = @"https://api.dropbox.com/1";
        /// <summary>
        /// Paths passed to the public file and folder methods are moved under this folder by
        /// GetRootedPath.
        /// </summary>
        private const string ROOT_PATH = @"/CloudClipboard";

        private readonly ILog _logger;

		/// <summary>
		/// Guards reads and writes of _cloudSpaceInfo, which the constructor and UploadFile refresh
		/// while the CloudSpaceInfo getter may read it.
		/// </summary>
		protected readonly object _cloudSpaceInfoLockObject = new object();
		/// <summary>
		/// Last quota figures fetched successfully; stays null until the first successful account
		/// query, and a failed refresh keeps the old value.
		/// </summary>
		protected CloudSpaceInfo _cloudSpaceInfo;
        private readonly CloudHelper _cloudHelper;

        /// <summary>
        /// Supplies the app key and secret used to sign /delta requests, so it must be set before
        /// GetDelta or GetDeltaInternal is called.
        /// </summary>
        public CloudSettings CloudSettings { get; set; }
	    /// <summary>
	    /// Cursor from the last processed /delta page; null until the first page is processed, and
	    /// a null cursor is not sent at all.
	    /// </summary>
	    private string _deltaCursor;
		/// <summary>
		/// Accumulated path-to-metadata map built from all /delta pages so far;
		/// ProcessDeltaResponse adds, replaces, removes or clears entries, and GetDeltaInternal
		/// returns this map itself.
		/// </summary>
		private readonly Dictionary<string, DropboxDeltaEntryMetadataDTO> _deltaEntries = new Dictionary<string, DropboxDeltaEntryMetadataDTO>();

		/// <summary>
		/// SharpBox storage used for every folder, file and account call; its access token is also
		/// read to sign raw requests.
		/// </summary>
		private readonly CloudStorage storage;

        public CloudSpaceInfo CloudSpaceInfo
        {
            get
            {
                lock (_cloudSpaceInfoLockObject)
                {
                    // Returns a copy made under the lock, or null before any successful refresh.
                    return _cloudSpaceInfo != null ? new CloudSpaceInfo(_cloudSpaceInfo.QuotaBytesUsed, _cloudSpaceInfo.QuotaBytesTotal) : null;
                }
            }
        }

        /// <summary>
        /// Maps a caller path into ROOT_PATH. E.g. "notes/a.txt" becomes
        /// "/CloudClipboard/notes/a.txt"; "/x/" becomes "/CloudClipboard//x/", then
        /// "/CloudClipboard/x/" after the slash collapse and "/CloudClipboard/x" after trimming; ""
        /// gives "/CloudClipboard". A null path throws on StartsWith.
        /// </summary>
        protected string GetRootedPath(string path)
        {
            // A path already carrying the prefix is returned untouched, without slash collapsing
            // or trimming.
            if (path.StartsWith(ROOT_PATH))
            {
                return path;
            }
            return (ROOT_PATH + @"/" + path).Replace("//", @"/").TrimEnd('/');
        }

        public string CloudURL
        {
            get
            {
                return "http://dropbox.com";
            }
        }

		/// <summary>
		/// Performs an account query right away to fill the quota cache; its result is discarded,
		/// so a failure here only leaves CloudSpaceInfo null.
		/// </summary>
		public DropboxCloud(CloudStorage storage, ILog logger)
        {
		    this.storage = storage;
		    _logger = logger;

            _cloudHelper = new CloudHelper(this);

            AppOrCloudInitializationResult result;
		    RefreshCloudSpaceInfo(out result);
		}

		public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
        {
            // Checked here because GetRootedPath would otherwise fail with a
            // NullReferenceException.
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            var rootedPath = GetRootedPath(path);
            var folder = InternalGetFolder(rootedPath, out result);
			// Lookup failure: result was already set by InternalGetFolder to a connection or
			// authentication code.
			if (folder == null) { return null; }
            try
            {
                // The converted entry carries no Id and size -1, with its parents converted up the
                // chain.
                return ConvertDirectory(folder);
            }
            catch (SharpBoxException sbxex)
            {
                _logger.Log($"GetFolder for {rootedPath} raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

        /// <summary>
        /// Expects an already rooted path; EnsureFolderExists and UploadFile do the rooting before
        /// calling this.
        /// </summary>
        protected CloudDirectoryEntry EnsureFolderExistsInternal(string path, out AppOrCloudInitializationResult result)
        {
			var root = GetRoot(out result);
			if (root == null) { return null; }

            // Read before creating the folder: a root with no entries is treated as a first use
            // and reported as a sign-up event below.
            int oldRootCount = root.Count;
            try
            {
                // CreateFolderEx resolves the path from the given root; the returned library entry
                // is converted before returning.
                var folder = storage.CreateFolderEx(path, root);

                if (oldRootCount == 0)
                {
                    UsageAnalytics.UsageAnalytics.Instance.App_CloudSignUp(RenleNo.BLTypes.CloudType.Dropbox);
                }

                return ConvertDirectory(folder);
            }
            catch (SharpBoxException ex)
            {
                _logger.Log($"EnsureFolderExists for {path} raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", ex.ErrorCode);
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

	    /// <summary>
	    /// Roots the path first; UploadFile calls the internal form directly because its folder
	    /// path is already rooted.
	    /// </summary>
	    public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
	    {
	        var rootedPath = GetRootedPath(path);
	        return EnsureFolderExistsInternal(rootedPath, out result);
	    }

        /// <summary>
        /// Uploads in four steps: root the path and split it into folder and file name, make sure
        /// the folder exists, look the folder up again as a library entry because
        /// EnsureFolderExistsInternal returns only a converted copy, then stream the data. Returns
        /// true only when the library returns an entry.
        /// </summary>
        public bool UploadFile(string path, Stream file, DateTime? modifiedDate, CancellationToken cancellation, out AppOrCloudInitializationResult result)
		{
		    var rootedPath = GetRootedPath(path);

            string dirPath, fileName;
            rootedPath.ExtractPathElements(out dirPath, out fileName);

            CloudDirectoryEntry dir = EnsureFolderExistsInternal(dirPath, out result); //to ensure dirPath exists.
            // A null folder with an Ok result does not stop the upload; the second lookup below
            // decides.
            if(dir == null && result != AppOrCloudInitializationResult.Ok)
            {
                return false;
            }

            // Overwrites result; a lookup failure here returns false with the connection or
            // authentication code from InternalGetFolder.
            var root = InternalGetFolder(dirPath, out result);
            if (root == null)
            {
                return false;
            }

		    ICloudFileSystemEntry entry = null;
            try
            {
                //fileName contains the actual name of the file.
				entry = storage.UploadFile(file, fileName, root, new FileOperationProgressChanged((sndr, rgs) =>
					{
				        // The progress callback is the only place cancellation is checked; setting
				        // Cancel asks the library to stop the running upload.
				        if (cancellation.IsCancellationRequested)
				        {
				            rgs.Cancel = true;
				        }
			        }));

                // No exception but no entry: reported as a connection problem, and false is
                // returned below.
                if(entry == null)
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
            }
            catch (SharpBoxException sbxex)
            {
                _logger.Log($"UploadFile for {path} raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return false;
            }

            // Quota is refreshed after every upload that did not throw, even one that returned no
            // entry; its outcome does not touch result.
            AppOrCloudInitializationResult ignoredResult;
		    RefreshCloudSpaceInfo(out ignoredResult);

            return (entry != null);
		}

		public Stream DownloadFile(string path, out AppOrCloudInitializationResult result)
		{
            var rootedPath = GetRootedPath(path);

            string dirPath, fileName;
            rootedPath.ExtractPathElements(out dirPath, out fileName);

            var folder = InternalGetFolder(dirPath, out result);
            if (folder == null) { return null; }

            try
            {
                // The whole file is buffered in memory, and the returned stream is handed to the
                // caller.
                var memStream = new MemoryStream();
                storage.DownloadFile(fileName, folder, memStream);

                return memStream;
            }
            catch (SharpBoxException sbxex)
            {
                _logger.Log($"DownloadFile for {path} raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

        /// <summary>
        /// Returns null with Ok when the file does not exist, and null with another code when the
        /// lookup failed, so callers tell the two apart by result.
        /// </summary>
        public CloudFileSystemEntry GetFileSystemEntry(string path, out AppOrCloudInitializationResult result)
        {
            try
            {
                var rootedPath = GetRootedPath(path);
                var file = GetCloudFileSystemEntryCore(rootedPath, out result);
                if (file == null)
                {
                    return null;
                }
                return ConvertFile(file);
            }
            catch(SharpBoxException sbxex)
            {
                // A not-found library error is an expected answer, not a failure.
                if (sbxex.ErrorCode == SharpBoxErrorCodes.ErrorFileNotFound)
                {
                    result = AppOrCloudInitializationResult.Ok;
                    return null;
                }

                _logger.Log(string.Format("GetFileSystemEntry raised exception:"));
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

        /// <summary>
        /// With AllDirectories the listing is every entry in the delta map regardless of path, and
        /// filterOnlyPaths is then the only narrowing. With any other option the folder at path is
        /// walked recursively and flattened.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(string path, CloudSearchOption searchOption, out AppOrCloudInitializationResult result, IEnumerable<string> filterOnlyPaths = null)
		{
            var rootedPath = GetRootedPath(path);

		    try
            {
				if (searchOption == CloudSearchOption.AllDirectories)
			    {
			        Dictionary<string, CloudFileSystemEntry> deltaEntries = GetDelta(out result);

					if (result != AppOrCloudInitializationResult.Ok) { return null; }

			        var resultEntries = new LinkedList<CloudFileSystemEntry>();
			        foreach (string key in deltaEntries.Keys)
			        {
			            var entry = deltaEntries[key];
			            bool isMatch = true;

			            // Without filterOnlyPaths every delta entry is returned.
			            if (filterOnlyPaths != null)
			            {
			                string entryFullName = entry.GetFullName();
                            // Directories are matched by their own full name, files by their
                            // parent folder's full name, found in the map under the lower-cased
                            // ParentId; a file whose parent is not in the map gets null and is
                            // left out.
                            if (!(entry is CloudDirectoryEntry))
			                {
                                var parentPath = entry.ParentId.ToLower();
                                entryFullName = null;
								if (deltaEntries.ContainsKey(parentPath))
			                    {
							        var parent = deltaEntries[parentPath];
			                        entryFullName = parent.GetFullName();
			                    }
			                }

			                isMatch = (entryFullName != null) && CloudHelper.CheckPathIsSubpathAtLeastOnePathIfPathsNotNull(entryFullName, filterOnlyPaths);
			            }

			            if (isMatch)
			            {
			                resultEntries.AddLast(entry);
			            }
			        }
			        // Returned as a linked list in the dictionary's enumeration order.
			        return resultEntries;
			    }

                //GetFolder(Path, out result) is not used because it adds ICloudRoot to the path :(.
                var folder = InternalGetFolder(rootedPath, out result);
                // The result code was set by InternalGetFolder.
                if (folder == null) { return null; }
                // Flattened depth-first list that starts with the folder itself.
                var fileDirectoryList = GetFolderWithChildren(folder);
                if(fileDirectoryList == null)
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb; //assume that there was a network connection problem (which is likely).
                    return null;
                }
                // Files and folders are converted with different helpers; the folder itself is
                // then removed by matching ToString against the unrooted path, and First throws if
                // nothing matches, which the generic catch reports as InternalError.
                var res = fileDirectoryList.Select((it) => !(it is ICloudDirectoryEntry) ? ConvertFile(it) : ConvertDirectory(it)).ToList();
                //remove self from the list
                res.Remove(res.First((f) => f.ToString() == path));
                return res;
			}
			catch(SharpBoxException sbxex)
            {   //only one specific exception is supposed to be handled from the caller.
                _logger.Log($"GetFileSystemEntries raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
            catch (Exception ex)
            {
                _logger.Log($"GetFileSystemEntries raised exception:");
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// Fetches the storage root; a directory-list error is reported as AuthenticationException,
        /// and any other library error as CouldnotConnectWeb.
        /// </summary>
        private ICloudDirectoryEntry GetRoot(out AppOrCloudInitializationResult result)
        {
            try
            {
                // Set before the call so that result is Ok whenever a root is returned.
                result = AppOrCloudInitializationResult.Ok;
                return storage.GetRoot();
            }
            catch(SharpBoxException sbxex)
            {
                _logger.Log(string.Format("GetRoot raised exception:"));
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;

                if (sbxex.ErrorCode == SharpBoxErrorCodes.ErrorCouldNotRetrieveDirectoryList)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the root itself for an empty path or "/"; any other path gets a leading slash
        /// added and is resolved relative to the root.
        /// </summary>
        private ICloudDirectoryEntry InternalGetFolder(string path, out AppOrCloudInitializationResult result)
        {
            var root = GetRoot(out result);
            if (root == null) { return null; }
            try
            {
                if (String.IsNullOrEmpty(path) || path == "/")
                {
                    return root;
                }

                return storage.GetFolder(@"/" + path, root);
            }
            catch (SharpBoxException sbxex)
            {
                _logger.Log($"InternalGetFolder for {path} raised exception:");
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

        /// <summary>
        /// Builds a CloudDirectory with no Id and size -1, converting the parent chain recursively
        /// until a null Parent ends it.
        /// </summary>
        private static CloudDirectoryEntry ConvertDirectory(ICloudFileSystemEntry directory)
        {
            if (directory == null)
            {
                return null;
            }
            return new CloudDirectory(null, directory.Name, -1, directory.Modified, ConvertDirectory(directory.Parent));
        }

        /// <summary>
        /// Works like ConvertDirectory but keeps the file length; the parents become CloudDirectory
        /// objects.
        /// </summary>
        private static CloudFileSystemEntry ConvertFile(ICloudFileSystemEntry file)
        {
            if (file == null)
            {
                return null;
            }
            return new CloudFile(null, file.Name, file.Length, file.Modified, ConvertDirectory(file.Parent));
        }

        /// <summary>
        /// Depth-first flattening: the folder comes first, then its children in GetChild order,
        /// with each subfolder expanded in place. E.g. a root holding file a and folder b with file
        /// c yields [root, a, b, c].
        /// </summary>
        private static IEnumerable<ICloudFileSystemEntry> GetFolderWithChildren(ICloudDirectoryEntry root)
        {
            var list = new List<ICloudFileSystemEntry>() { root };
            ICloudFileSystemEntry child;
            int pos = 0;
            // GetChild is called with 0, 1, 2 and so on until it returns null.
            while ((child = root.GetChild(pos++)) != null)
            {
                var childFolder = child as ICloudDirectoryEntry;
                if (childFolder == null)
                {
                    list.Add(child);
                    continue;
                }

                list.AddRange(GetFolderWithChildren(childFolder));
            }
            return list;
        }

        /// <summary>
        /// On failure the previous cached value stays, while result still reports the failure.
        /// </summary>
        protected void RefreshCloudSpaceInfo(out AppOrCloudInitializationResult result)
        {
            var cloudSpaceInfo = GetCloudSpaceInfo(out result);
            if (cloudSpaceInfo == null)
            {
                return;
            }
            lock (_cloudSpaceInfoLockObject)
            {
                _cloudSpaceInfo = cloudSpaceInfo;
            }
        }

        protected CloudSpaceInfo GetCloudSpaceInfo(out AppOrCloudInitializationResult result)
        { 
            try
            {
                // Account query using the storage's current token; a null answer counts as a
                // connection problem.
                var accInfo = DropBoxStorageProviderTools.GetAccountInformation(storage.CurrentAccessToken);
                if (accInfo == null)
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                    return null;
                }
                result = AppOrCloudInitializationResult.Ok;
                // Used bytes are normal plus shared bytes. E.g. 300 normal and 200 shared with a
                // 1000 quota give used 500 and total 1000.
                return new CloudSpaceInfo((long)(accInfo.QuotaInfo.NormalBytes + accInfo.QuotaInfo.SharedBytes), (long)accInfo.QuotaInfo.QuotaBytes);
            }
            catch (SharpBoxException sbxex)
            {   //only one specific exception is supposed to be handled from the caller.
                _logger.Log(string.Format("GetCloudSpaceInfo raised exception:"));
                _logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
                _logger.Log(sbxex);
                result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                return null;
            }
        }

		/// <summary>
		/// Chooses the wrapper from is_dir; GetDelta only links children into entries that are
		/// CloudDirectoryEntry.
		/// </summary>
		protected CloudFileSystemEntry ConvertDeltaEntryToCloudFileSystemEntry(DropboxDeltaEntryMetadataDTO deltaEntry)
		{
		    CloudFileSystemEntry entry = null;
            if (deltaEntry.is_dir)
            {
                entry = new DropboxDeltaDirectoryWrapper(deltaEntry);
            }
            else
            {
                entry = new DropboxDeltaFileWrapper(deltaEntry);
            }

		    return entry;
		}

        /// <summary>
        /// Turns the flat delta map into linked entries: for each path it walks up through every
        /// ancestor, creating one wrapper per path and attaching each entry to its parent
        /// directory. The returned dictionary holds the same paths as the delta map.
        /// </summary>
        public Dictionary<string, CloudFileSystemEntry> GetDelta(out AppOrCloudInitializationResult result)
        {
            result = AppOrCloudInitializationResult.Ok;

            try
            {
                var deltaEntries = GetDeltaInternal(out result);

                if (result != AppOrCloudInitializationResult.Ok) { return null; }

                //now the problem: the payload DTO 'DropboxDeltaEntryMetadataDTO' does not have enough information to
                //  create a logical data structure that describes the 'deltaEntries' as a tree structure the same as
                //  the internal structure of Dropbox. So, we need to add information to the DTOs. [Solved]

                var linkedEntries = new Dictionary<string, CloudFileSystemEntry>();
                foreach (string path in deltaEntries.Keys)
                {
                    var deltaEntry = deltaEntries[path];

                    // Already linked during an earlier walk from a deeper path, and that walk also
                    // linked its ancestors.
                    if (linkedEntries.ContainsKey(path))
                    {
                        continue;
                    }

                    CloudFileSystemEntry childEntry = null;
                    // E.g. "/a/b/c.txt" visits "/a/b/c.txt", "/a/b" and "/a", then the cut gives
                    // "", which becomes "/" and ends the walk. Every ancestor must be a key in
                    // deltaEntries, or the indexer throws and the catch reports InternalError.
                    for (var p = path; p != @"/"; )
                    {
                        var dtoEntry = deltaEntries[p];

                        CloudFileSystemEntry linkedEntry = null;
                        if (linkedEntries.ContainsKey(p))
                        {
                            linkedEntry = linkedEntries[p];
                        }
                        else
                        {
                            linkedEntry = ConvertDeltaEntryToCloudFileSystemEntry(dtoEntry);
                            linkedEntries.Add(p, linkedEntry);
                        }

                        // The first step has no child yet; later steps attach the entry from the
                        // step below to this directory.
                        if (linkedEntry is CloudDirectoryEntry && childEntry != null)
                        {
                            var linkedDirectory = linkedEntry as CloudDirectoryEntry;
                            var children = linkedDirectory.Children;
                            // Compares by Id so that walking a shared ancestor again from another
                            // descendant does not add the same child twice.
                            if (!children.Any(c => c.Id == childEntry.Id))
                            {
                                childEntry.ParentId = linkedEntry.Id;
                                childEntry.Parent = linkedDirectory;
                                // Children is replaced with a new array holding the old children
                                // plus this one.
                                linkedDirectory.Children = linkedDirectory.Children.Concat(Enumerable.Repeat(childEntry, 1)).ToArray();
                            }
                        }

                        childEntry = linkedEntry;

                        // Drops the last segment; IncludeLeadingSlash turns the empty remainder of
                        // a top-level path into "/".
                        p = p.Substring(0, p.LastIndexOf('/')).IncludeLeadingSlash();
                    }
                }

                result = AppOrCloudInitializationResult.Ok;
                return linkedEntries;
            }
            catch (Exception ex)
            {
                _logger.Log("DropboxCloud.GetDelta: a generic exception is occurred.");
                _logger.Log("DropboxCloud.GetDelta: AppOrCloudInitializationResult was {0}", result);
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

		/// <summary>
		/// Pulls /delta pages from the stored cursor until HasMore is false, merging each page into
		/// _deltaEntries. It returns that shared field itself, so the map changes on the next call;
		/// any failure is logged and returned as null with InternalError.
		/// </summary>
		public Dictionary<string, DropboxDeltaEntryMetadataDTO> GetDeltaInternal(out AppOrCloudInitializationResult result)
		{
			result = AppOrCloudInitializationResult.Ok;

			try
			{
				//Algorithm (from dropbox):
				//use the cursor to get all new entries since the last call.
				//  - check if there are changes again by looking at the 'has_more' flag,
				//  - while 'has_more' flag is true, use the new cursor to get the new entries and check if there are still other entries by looking at the 'has_more' flag.
				//otherwise, when 'has_more' flag is false, changes has been already applied and this method call must be postponed to a later time.

				DropboxDeltaResponseDTO response = null; //loop will be terminated before this value is ever null.
				while (true)
				{
					response = PostDeltaSingleRequest(_deltaCursor, out result); //'/delta'.
					if (result != AppOrCloudInitializationResult.Ok)
					{
						// Thrown so the generic catch below logs it and returns InternalError;
						// pages already merged stay in _deltaEntries, and the cursor stays at the
						// last good page.
						throw new InvalidOperationException($"Failed to get delta entries using the /delta method with cursor={_deltaCursor}.");
					}

					// Merging each page also advances the cursor before the next request.
					ProcessDeltaResponse(response);

					if (response.HasMore == false)
					{
						break;
					}
				}

				result = AppOrCloudInitializationResult.Ok;

				return _deltaEntries;
			}
			catch (System.Net.WebException wex)
			{
				_logger.Log("DropboxCloud.GetDeltaInternal: a web exception is occurred.");
				_logger.Log("DropboxCloud.GetDeltaInternal: AppOrCloudInitializationResult was {0}", result);
				_logger.Log("DropboxCloud.GetDeltaInternal: WebException.Status = {0}", wex.Status);
				_logger.Log(wex);
				result = AppOrCloudInitializationResult.InternalError;
				return null;
			}
			catch (Exception ex)
			{
				_logger.Log("DropboxCloud.GetDeltaInternal: a generic exception is occurred.");
				_logger.Log("DropboxCloud.GetDeltaInternal: AppOrCloudInitializationResult was {0}", result);
                _logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

		/// <summary>
		/// Stores the page's cursor, clears everything when Reset is set, then applies entries:
		/// null or deleted metadata removes the path, and anything else adds or replaces it. E.g.
		/// after {"/a", "/a/b"}, a page holding "/a/b" as deleted leaves {"/a"}.
		/// </summary>
		private void ProcessDeltaResponse(DropboxDeltaResponseDTO response)
		{
			_deltaCursor = response.Cursor;
			var entries = response.EntriesMap; //this is not in the original DTO and it is constructed by us using the 'entries' payload data.
			// Clearing comes after the cursor update but before the entries, so a reset page's own
			// entries are kept.
			if (response.Reset)
			{
				_deltaEntries.Clear();
			}
			foreach (string path in entries.Keys)
			{
				var entry = entries[path];
				if (entry == null || entry.is_deleted)
				{
					if (_deltaEntries.ContainsKey(path))
					{
						_deltaEntries.Remove(path);
					}
				}
				else
				{
					_deltaEntries[path] = entry;
				}
			}
		}

		/// <summary>
		/// Sends one POST with an empty form body, passing the cursor as a URL parameter only when
		/// there is one. It then deserializes the JSON and builds EntriesMap from the path and
		/// metadata pairs.
		/// </summary>
		protected DropboxDeltaResponseDTO PostDeltaSingleRequest(string cursor, out AppOrCloudInitializationResult result)
		{
			var additionalGetParameters = new Dictionary<string, string>();
			if (cursor != null)
			{
				additionalGetParameters["cursor"] = cursor;
			}
			var responseString = ProcessWebPostStringRequest("/delta", out result, bodyContent: "", contentType: "application/x-www-form-urlencoded", additionalGetParameters: additionalGetParameters);
			if (result != AppOrCloudInitializationResult.Ok)
			{
				return null;
			}

			var response = JsonConvert.DeserializeObject<DropboxDeltaResponseDTO>(responseString);
			var entriesMap = new Dictionary<string, DropboxDeltaEntryMetadataDTO>();
			foreach (var deltaPair in response.Entries)
			{
				string path = deltaPair.Path;
				var metadata = deltaPair.Metadata;
				// Add throws on a path repeated within one page; the generic catch in
				// GetDeltaInternal turns that into InternalError.
				entriesMap.Add(path, metadata);
			}
			response.EntriesMap = entriesMap;

			return response;
		}

        /// <summary>
        /// Builds the method URL, signs it as a POST with the storage's access token and the app
        /// key and secret, and posts the body with the given Content-Type. Signing goes through
        /// SharpBox internal types found by reflection, so it depends on those type and method
        /// names existing in the assembly that defines the token type.
        /// </summary>
        protected string ProcessWebPostStringRequest(string apiMethodPath, out AppOrCloudInitializationResult result, string apiUrl = null, string contentType = @"application/x-www-form-urlencoded", string bodyContent = "", Dictionary<string, string> additionalHeaders = null, Dictionary<string, string> additionalGetParameters = null)
        {
            var web = new WebImplementation(_logger);
            //1. Get full API URL.
            var baseUrl = apiUrl ?? BaseAPIUrl;
            var apiMethodUrl = baseUrl + apiMethodPath;
            //2. Add oAuth headers and url parameters.
            var oauthGetParameters = additionalGetParameters ?? new Dictionary<string, string>();
            // Copied so that the signing call never receives the caller's dictionary.
            var oauthGetParametersWithSignature = new Dictionary<string, string>(oauthGetParameters);

            //This library doesn't expose the needed information directly. It must be dumped...
            var currentAccessToken = storage.CurrentAccessToken;

            // ************************************************ Using reflection *******************************************************
            //  OAuthUrlGenerator is an internal class and it is not discoverable using VS intellisense. So, we use reflection APIs.
            var currentAccessTokenType = currentAccessToken.GetType();
            // Assembly.GetType returns null when a name is not found, which makes the following
            // calls throw.
            var urlGeneratorType = currentAccessTokenType.Assembly.GetType("AppLimit.CloudComputing.SharpBox.Common.Net.oAuth.Impl.OAuthUrlGenerator");

            Type oAuthContextType =
                currentAccessTokenType.Assembly.GetType("AppLimit.CloudComputing.SharpBox.Common.Net.oAuth.Context.OAuthConsumerContext");

            var oAuthContextTypeCtorInfo = oAuthContextType.GetConstructor(new[] { typeof(String), typeof(String) });
            
            string cloudAppKey = CloudSettings.AppKey;
            string cloudAppSecret = CloudSettings.AppSecret;

            // The consumer context is built from CloudSettings, so CloudSettings must not be null
            // here.
            var oAuthContext = oAuthContextTypeCtorInfo.Invoke(new object[] { cloudAppKey, cloudAppSecret });

            // Looked up by exact parameter types: URL, HTTP method, consumer context, token and
            // parameter dictionary.
            var generateSignedUrlMethod = urlGeneratorType.GetMethod("GenerateSignedUrl", BindingFlags.Static | BindingFlags.Public, Type.DefaultBinder,
                new[] { typeof(String), typeof(String), oAuthContextType, currentAccessTokenType, typeof(Dictionary<string, string>) }, null);
            // Static method, hence the null target; the string it returns is the signed URL that
            // gets posted.
            var apiMethodSignedUrl = (string)generateSignedUrlMethod.Invoke(null, new object[] { apiMethodUrl, "POST", oAuthContext, currentAccessToken, oauthGetParametersWithSignature });

            // ************************************************ Using reflection (End) *******************************************************
            var additionalHeadersCopy = additionalHeaders ?? new Dictionary<string, string>();
            var additionalHeadersCopyWithPostContentType = new Dictionary<string, string>(additionalHeadersCopy);
            // Add throws if the caller already supplied a header with exactly this key.
            additionalHeadersCopyWithPostContentType.Add(@"Content-Type", contentType);

            return web.PostString(apiMethodSignedUrl, bodyContent, out result, additionalHeaders: additionalHeadersCopyWithPostContentType);
        }
		
		public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
		{
			var rootedPath = GetRootedPath(path);
			result = AppOrCloudInitializationResult.Ok;

			try
			{
				// A lookup failure reported by the core lookup is returned as it is; a thrown
				// library exception, or a delete the library refuses, also changes the result.
				var fileEntry = GetCloudFileSystemEntryCore(rootedPath, out result);
				// A null entry returns with the lookup's result, which stays Ok when the folder
				// was found but the library returned no entry for the name.
				if (fileEntry == null) { return; }
				// A false from the library is reported as a connection problem.
				result = storage.DeleteFileSystemEntry(fileEntry) ? AppOrCloudInitializationResult.Ok : AppOrCloudInitializationResult.CouldnotConnectWeb;
			}
			catch (SharpBoxException sbxex)
			{
				_logger.Log($"DeleteFileSystemEntry raised exception:");
				_logger.Log("SharpBoxException.ErrorCode = {0}", sbxex.ErrorCode);
				_logger.Log(sbxex);
				result = AppOrCloudInitializationResult.CouldnotConnectWeb;
			}
		}

		/// <summary>
		/// Expects a rooted path; result comes only from the folder lookup, so it is Ok whenever
		/// the folder resolves, whether or not the file does.
		/// </summary>
		private ICloudFileSystemEntry GetCloudFileSystemEntryCore(string path, out AppOrCloudInitializationResult result)
		{
            string folderPath, fileName;
            path.ExtractPathElements(out folderPath, out fileName);

			ICloudFileSystemEntry file = null;
			var folder = InternalGetFolder(folderPath, out result);
			if (folder != null)
			{
				file = storage.GetFileSystemObject(fileName, folder);
			}

			return file;
		}
		
		/// <summary>
		/// True only when the root lookup returns an entry and reports Ok.
		/// </summary>
		public bool CheckCloudAccessable()
		{
			AppOrCloudInitializationResult result;
			var root = GetRoot(out result);
			return (root != null && result == AppOrCloudInitializationResult.Ok);
		}
    }
}
