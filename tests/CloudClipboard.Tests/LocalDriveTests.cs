using System.IO;
using System.Linq;
using System.Threading;
using RenleNo.Library;
using RenleNo.Library.CloudImplementations;
using RenleNo.Utils;
using Xunit;

namespace CloudClipboard.Tests
{
    /// <summary>
    /// The NAS drive and the local file lister, on a local folder.
    /// </summary>
    public class LocalDriveTests
    {
        [Fact]
        public void AFileOpenElsewhereIsDownloadedAndAFolderIsFoundAndDeleted()
        {
            var drive = TestEnvironment.NewTempFolder();
            AppOrCloudInitializationResult result;
            var cloud = new LocalDriveCloud(new LocalDriveSettings { Path = drive }, new Logging.NLogWrapper());
            // UploadFile is given no modified time here and returns true on success.
            Assert.True(cloud.UploadFile("/notes/todo.txt", new MemoryStream(new byte[] { 1, 2 }), null, CancellationToken.None, out result));

            // The file stays open for reading during the download, which checks that downloading
            // does not need exclusive access.
            using (File.OpenRead(Path.Combine(drive, "CloudClipboard", "notes", "todo.txt")))
            using (var download = cloud.DownloadFile("/notes/todo.txt", out result))
            {
                Assert.Equal(new byte[] { 1, 2 }, download.ToByteArray());
            }

            Assert.IsAssignableFrom<CloudDirectoryEntry>(cloud.GetFileSystemEntry("/notes", out result));
            cloud.DeleteFileSystemEntry("/notes/todo.txt", out result);
            // The folder is deleted after its only file; the check below shows the directory
            // itself is gone from disk.
            cloud.DeleteFileSystemEntry("/notes", out result);
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
            Assert.False(Directory.Exists(Path.Combine(drive, "CloudClipboard", "notes")));
        }

        [Fact]
        public void TheLocalFolderListLeavesOutTheBinFolderUnderTheRoot()
        {
            var root = TestEnvironment.NewTempFolder();
            // bin holds a nested Debug folder, and both are expected to be left out. src, at the
            // same level, is expected in the list.
            Directory.CreateDirectory(Path.Combine(root, "bin", "Debug"));
            Directory.CreateDirectory(Path.Combine(root, "src"));

            // Only the full paths are compared, so the expected result is exactly one entry.
            var folders = new FileLister(new SysImplementation()).GetLocalFolders(root).Select(f => f.FullName);

            Assert.Equal(new[] { Path.Combine(root, "src") }, folders);
        }
    }
}
