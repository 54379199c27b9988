/*
 * Runs the Dropbox back end against a local folder named by CLOUDCLIPBOARD_DROPBOX_FOLDER. Each
 * test sets a new folder before connecting, so nothing carries over between tests. The tests cover
 * a full send and receive between two connections, a read of a file that was never written, and a
 * delete after the account folder's token file has been removed.
 */
using System;
using System.IO;
using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Utils;
using Xunit;

namespace CloudClipboard.Tests
{
    public class DropboxTests
    {
        [Fact]
        public void TextSentFromOneComputerIsReceivedOnAnotherThroughDropbox()
        {
            // This is set before ConnectTwice, so both connections share this one folder and act
            // as the same account.
            Environment.SetEnvironmentVariable("CLOUDCLIPBOARD_DROPBOX_FOLDER", TestEnvironment.NewTempFolder());
            Cloud first, second;
            ClipboardTests.ConnectTwice(CloudType.Dropbox, out first, out second);
            Assert.NotNull(first.CloudSpaceInfo);
            ClipboardTests.SendAndReceive(first, second);
        }

        [Fact]
        public void AMissingFileReadsAsNoEntry()
        {
            Environment.SetEnvironmentVariable("CLOUDCLIPBOARD_DROPBOX_FOLDER", TestEnvironment.NewTempFolder());
            TestEnvironment.UseNewAppData();
            AppOrCloudInitializationResult result;
            var cloud = new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.Dropbox, out result);

            Assert.Null(cloud.GetFileSystemEntry(ClipboardManager.ClipboardFilePath, out result));
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
        }

        [Fact]
        public void ADeleteAfterTheAccountRevokedTheAccessReportsTheFailure()
        {
            var account = TestEnvironment.NewTempFolder();
            Environment.SetEnvironmentVariable("CLOUDCLIPBOARD_DROPBOX_FOLDER", account);
            TestEnvironment.UseNewAppData();
            AppOrCloudInitializationResult result;
            var cloud = new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.Dropbox, out result);
            // Deleting the account folder's tokens file after connecting should make the next call
            // report AuthenticationException rather than Ok.
            File.Delete(Path.Combine(account, "tokens"));

            cloud.DeleteFileSystemEntry(ClipboardManager.ClipboardFilePath, out result);
            Assert.Equal(AppOrCloudInitializationResult.AuthenticationException, result);
        }
    }
}
