namespace RenleNo.Library.CloudImplementations
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Threading;
  using RenleNo.Utils;

  /// <summary>
  /// Local Drive Cloud.
  /// </summary>
  internal class LocalDriveCloud : Cloud
  {
    /// <summary>
    /// The root folder ID.
    /// </summary>
    public const string RootFolderId = "root";

    /// <summary>
    /// LocalDrive doesn't have access to the cloud space
    /// </summary>
    public BLTypes.CloudSpaceInfo CloudSpaceInfo
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Gets the cloud URL.
    /// </summary>
    public string CloudURL
    {
      // The configured base folder stands for the cloud URL; file URLs are resolved beneath it
      // with the fixed root appended.
      get { return token_.Path; }
    }

    /// <summary>
    /// Project root path.
    /// </summary>
    private const string ROOT = @"\CloudClipboard";

    /// <summary>
    /// The logger.
    /// </summary>
    private ILog logger_;

    /// <summary>
    /// Contains settings of the cloud/user
    /// </summary>
    private LocalDriveSettings token_;

    // UNC ACCESS
    private UNCAccessWithCredentials unc_;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalDriveCloud"/> class.
    /// </summary>
    /// <param name="token">The authentication format for LocalDrive.</param>
    /// <param name="logger">The logger.</param>
    public LocalDriveCloud(LocalDriveSettings token, ILog logger)
    {
      logger_ = logger;
      token_ = token;

      //// if we can't write into the selected path, we try given user credentials
      //// TEST network connection
      try
      {
        // Writes and deletes a throwaway file to see whether the path can be written with the
        // current identity; only if this fails is the folder connected with the saved login.
        var testpath = token.Path + @"\" + Guid.NewGuid().ToString();
        using (var fs = System.IO.File.Create(testpath))
        {
          fs.Close();
        }

        System.IO.File.Delete(testpath);
      }
      catch 
      {
        // Use UNC with credentials
        unc_ = new UNCAccessWithCredentials();
        bool success = unc_.NetUseWithCredentials(
          token.Path,
          token.Login,
          null,
          token.Password);

        if (!success)
        {
          // Throwing here makes LocalDriveFactory.Create report TokenIsCorrupted, so an
          // unreachable folder is treated like bad settings.
          throw new Exception("NetUseWithCredentials failed");
        }
      }
    }


    /// <summary>
    /// Gets a folder.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>Always null.</returns>
    public CloudDirectoryEntry GetFolder(string path, out AppOrCloudInitializationResult result)
    {
      result = AppOrCloudInitializationResult.Ok;
      return null;
    }

    /// <summary>
    /// Gets the folder or creates it if it does not exist.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>Always null.</returns>
    public CloudDirectoryEntry EnsureFolderExists(string path, out AppOrCloudInitializationResult result)
    {
      result = AppOrCloudInitializationResult.Ok;
      return null;
    }

    /// <summary>
    /// Uploads a file.
    /// </summary>
    /// <param name="url">The url.</param>
    /// <param name="file">The file stream.</param>
    /// <returns>True if the file was written.</returns>
    public bool UploadFile(string url, Stream file,
      DateTime? modifiedDate,
      CancellationToken cancellation, out AppOrCloudInitializationResult result)
    {
      try
      {
        // create folder
        int sep = url.LastIndexOf('/');
        // A URL with no '/' is skipped without writing anything, and the method still returns true
        // with Ok.
        if (sep != -1)
        {
          var localPath = urlToLocalPath(url);

          var dir = Path.GetDirectoryName(localPath);
          var file_name = Path.GetFileName(localPath);

          // Creates any missing parent folders; it does nothing when they already exist.
          Directory.CreateDirectory(dir);

          var full_path = dir + @"\" + file_name;
          // File.Create overwrites an existing file, so an upload replaces the earlier copy.
          using (var fs = File.Create(full_path))
          {
            // copy the file content
            int read = 0;
            byte[] buffer = new byte[1024];
            // Copies from the stream's current position and does not rewind it first.
            while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
            {
              fs.Write(buffer, 0, read);
            }

            fs.Flush();
            fs.Close();
          }

          if (modifiedDate.HasValue &&
              File.Exists(full_path))
          {
            // The last-write time is set after the stream is closed, because writing and closing
            // would change it again.
            File.SetLastWriteTimeUtc(full_path, modifiedDate.Value);
          }
        }
      }
      catch (Exception ex)
      {
        logger_.Log(string.Format("UploadFile for {0} raised exception:", url));
        logger_.Log(ex);
        result = AppOrCloudInitializationResult.IOError;
        return false;
      }

      result = AppOrCloudInitializationResult.Ok;
      return true;
    }

    /// <summary>
    /// Downloads a file.
    /// </summary>
    /// <param name="url">The url.</param>
    /// <returns>Stream object as requested.</returns>
    public Stream DownloadFile(string url, out AppOrCloudInitializationResult result)
    {
      Stream fileStream = null;
      try
      {
        var localPath = urlToLocalPath(url);
        // The caller owns the returned stream and must dispose it. On error the result is IOError
        // and null is returned. The file is only read, and others may read it meanwhile.
        fileStream = File.Open(localPath, FileMode.Open, FileAccess.Read, FileShare.Read);

        result = AppOrCloudInitializationResult.Ok;
      }
      catch (Exception ex)
      {
        logger_.Log(string.Format("DownloadFile for {0} raised exception:", url));
        logger_.Log(ex);
        result = AppOrCloudInitializationResult.IOError;
      }

      return fileStream;
    }

    /// <summary>
    /// Gets a file.
    /// </summary>
    /// <param name="url">The url.</param>
    /// <returns>File entry as requested.</returns>
    public CloudFileSystemEntry
      GetFileSystemEntry(string url, out AppOrCloudInitializationResult result)
    {
      // A folder gives a directory entry, and a path that does not exist gives null.
      var localPath = urlToLocalPath(url);
      FileInfo info = new FileInfo(localPath);
      if (Directory.Exists(localPath))
      {
        result = AppOrCloudInitializationResult.Ok;
        return new CloudDirectory("-1", url, -1, Directory.GetLastWriteTimeUtc(localPath), null);
      }
      if (!info.Exists)
      {
        result = AppOrCloudInitializationResult.Ok;
        return null;
      }
      var cloudFile = new CloudFile(
        "-1",
        url,
        info.Length,
        info.LastWriteTimeUtc,
        null);

      result = AppOrCloudInitializationResult.Ok;
      return cloudFile;
    }

    /// <summary>
    /// Enumerates folder content.
    /// </summary>
    /// <param name="path">The path to the folder.</param>
    /// <param name="searchOption">One of the enumeration values that specifies whether the search
    /// operation should include all subdirectories or only the current directory.</param>
    /// <returns>Files and folders found in path.</returns>
    public IEnumerable<CloudFileSystemEntry> GetFileSystemEntries(
      string path,
      CloudSearchOption searchOption,
      out AppOrCloudInitializationResult result,
      IEnumerable<string> filterOnlyPaths = null)
    {
      IEnumerable<CloudFileSystemEntry> items = null;
      try
      {
        // The path and search option are not used: the listing always starts at the fixed root and
        // goes down through all subfolders.
        CloudDirectoryEntry rootDirectory = new CloudDirectory(LocalDriveCloud.RootFolderId, "", -1, null, null);
        items = GetChildren(rootDirectory);

        result = AppOrCloudInitializationResult.Ok;
      }
      catch (Exception ex)
      {
        logger_.Log(string.Format("GetFileSystemEntries raised exception"));
        logger_.Log(ex);
        result = AppOrCloudInitializationResult.IOError;
      }

      return items;
    }

    /// <summary>
    /// Gets the children of the parent.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <returns>Children of the parent.</returns>
    private IEnumerable<CloudFileSystemEntry> GetChildren(CloudDirectoryEntry parent)
    {
      List<CloudFileSystemEntry> children = new List<CloudFileSystemEntry>();

      string parentPath = urlToLocalPath(parent.GetFullName());
      DirectoryInfo dir = new DirectoryInfo(parentPath);
      // Folders come before files, and each folder is followed right away by its whole subtree, so
      // the list is in depth-first order.
      var subdirs = dir.EnumerateDirectories();
      foreach (DirectoryInfo subDir in subdirs)
      {
        // if no metadata info exists, set last modified to 0L, 
        // which will cause a refresh / FileMetadata info retrieval
        CloudDirectory folder = new CloudDirectory(
          "-1",
          subDir.Name,
          0L,
          null,
          parent);

        children.Add(folder);
        children.AddRange(GetChildren(folder));
      }

      var files = dir.EnumerateFiles();
      foreach (FileInfo file in files)
      {
        // Files are listed with size 0 and no date, so callers need GetFileSystemEntry to get the
        // real length and time.
        children.Add(new CloudFile(
          "-1",
          file.Name,
          0L,
          null,
          parent));
      }

      return children;
    }

    /// <summary>
    /// url to OS path
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private string urlToLocalPath(string url)
    {
      // Example: base path C:\Share with the URL /a/b.txt gives C:\Share\CloudClipboard\a\b.txt.
      // The URL should start with '/' so that a separator follows the root.
      return token_.Path + LocalDriveCloud.ROOT + url.Replace('/', '\\');
    }
    


    /// <summary>
    /// Deletes a file system entry.
    /// </summary>
    /// <param name="path">The path.</param>
    public void DeleteFileSystemEntry(string path, out AppOrCloudInitializationResult result)
    {
      // The entry lookup runs outside the try; it throws no exception for a folder or a missing
      // path.
      var entry = GetFileSystemEntry(path, out result);
      try
      {
        var localPath = urlToLocalPath(path);
        if (!(entry is CloudDirectoryEntry))
        {
          File.Delete(localPath);
        }
        else // CloudDirectory
        {
          // Directory.Delete without recursion fails on a folder that is not empty; that failure
          // is reported as IOError.
          Directory.Delete(localPath);
        }
      }
      catch (Exception ex)
      {
        logger_.Log(string.Format("DeleteFileSystemEntry for {0} raised exception:", path));
        logger_.Log(ex);
        result = AppOrCloudInitializationResult.IOError;
      }
    }

    public bool CheckCloudAccessable()
    {
      return true;
    }
  }
}
