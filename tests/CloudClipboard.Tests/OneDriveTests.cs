/*
 * Runs the OneDrive back end against the StandInServer process, signing in through the
 * SkyDriveAuthentificator. The token is kept in an encrypted OneDrive.token under the app-data
 * folder. Besides the shared send-and-receive test, one test rewrites the saved token to force a
 * renewal and checks that no sign-in dialog is needed. Another uploads, reads, deletes and lists
 * entries. LoadToken and SaveToken serialize AccessToken with Tools and encrypt it with
 * TestEnvironment.TokenSerial, which is the format the program reads back.
 */
using System;
using System.IO;
using System.Threading;
using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Library.SkyDrive.Objects;
using RenleNo.Library.SkyDriveApi;
using RenleNo.Utils;
using Xunit;

namespace CloudClipboard.Tests
{
    public class OneDriveTests
    {
        [Fact]
        public void TextSentFromOneComputerIsReceivedOnAnotherThroughOneDrive()
        {
            using (new StandInServer())
            {
                Cloud first, second;
                ClipboardTests.ConnectTwice(CloudType.OneDrive, out first, out second);
                Assert.NotNull(first.CloudSpaceInfo);
                ClipboardTests.SendAndReceive(first, second);
            }
        }

        [Fact]
        public void ARefusedAccessTokenIsRenewedOnceAndSaved()
        {
            using (new StandInServer())
            {
                TestEnvironment.UseNewAppData();
                var browser = new BrowserStandIn();
                AppOrCloudInitializationResult result;
                var manager = new CloudManager { SkyDriveAuthentificator = browser };
                manager.Connect(CloudType.OneDrive, out result);
                // The path is built from XDG_DATA_HOME because UseNewAppData's return value was
                // not kept; it points at the same app-data folder.
                var tokenFile = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "CloudClipboard", "OneDrive.token");
                var saved = LoadToken(tokenFile);

                // The next start finds an access token that the service no longer takes.
                saved.access_token = "refused";
                // SaveToken also writes the .bak copy, so Reconnect cannot fall back to the old
                // access token.
                SaveToken(tokenFile, saved);
                var counting = new CountingSkyDriveSignIn();
                // CountingSkyDriveSignIn returns false from its dialog, so any sign-in attempt
                // would fail. A zero count below shows that the refresh token alone renewed
                // access.
                var cloud = new CloudManager { SkyDriveAuthentificator = counting }.Reconnect(out result);

                Assert.NotNull(cloud);
                Assert.NotNull(cloud.CloudSpaceInfo);
                Assert.Equal(0, counting.Calls);
                var renewed = LoadToken(tokenFile);
                Assert.NotEqual("refused", renewed.access_token);
                // The renewed access token was written back to the file, and the refresh token
                // stayed the same.
                Assert.Equal(saved.refresh_token, renewed.refresh_token);
            }
        }

        [Fact]
        public void AFileWithoutAnExtensionIsUploadedWithItsDateFoundAndDeleted()
        {
            using (new StandInServer())
            {
                TestEnvironment.UseNewAppData();
                AppOrCloudInitializationResult result;
                var cloud = new CloudManager { SkyDriveAuthentificator = new BrowserStandIn() }.Connect(CloudType.OneDrive, out result);
                // Kind is Local; the assertion below expects Modified to come back equal to this
                // exact value.
                var modified = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Local);

                // The path has no extension and its /notes folder is not created first.
                Assert.True(cloud.UploadFile("/notes/todo", new MemoryStream(new byte[] { 1, 2 }), modified, CancellationToken.None, out result));
                Assert.Equal(modified, cloud.GetFileSystemEntry("/notes/todo", out result).Modified.Value);
                cloud.DeleteFileSystemEntry("/notes/todo", out result);
                Assert.Equal(AppOrCloudInitializationResult.Ok, result);
                // After the delete, the lookup gives null rather than an entry.
                Assert.Null(cloud.GetFileSystemEntry("/notes/todo", out result));

                // A folder that does not exist lists as nothing.
                Assert.Null(cloud.GetFileSystemEntries("/missing", CloudSearchOption.TopDirectoryOnly, out result));
            }
        }

        private static AccessToken LoadToken(string path)
        {
            var bytes = RenleNo.Utils.General.Encryptor.DecryptFromFile(path, TestEnvironment.TokenSerial);
            return Tools.DeserializeFromStream<AccessToken>(new System.IO.MemoryStream(bytes));
        }

        private static void SaveToken(string path, AccessToken token)
        {
            var bytes = Tools.SerializeToStream(token).ToByteArray();
            RenleNo.Utils.General.Encryptor.EncryptToFile(bytes, TestEnvironment.TokenSerial, path);
            RenleNo.Utils.General.Encryptor.EncryptToFile(bytes, TestEnvironment.TokenSerial, path + ".bak");
        }

        private class CountingSkyDriveSignIn : RenleNo.Library.CloudImplementations.ISkyDriveAuthentificator
        {
            public int Calls { get; private set; }
            public string AuthentificationResult { get; set; }

            /// <summary>
            /// Counts each request and reports the dialog as not completed, leaving
            /// AuthentificationResult unset.
            /// </summary>
            public bool ShowAuthentificationDialog(string url)
            {
                Calls++;
                return false;
            }
        }
    }
}
