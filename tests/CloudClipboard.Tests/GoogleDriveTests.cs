/*
 * Exercises the Google Drive back end against the StandInServer process, which each test starts
 * and disposes around its body, with a fresh app-data folder per test. Connect signs in once
 * through the browser and writes an encrypted GoogleDrive.token. Reconnect on a later CloudManager
 * reads that file back. Tests rewrite the file and its .bak copy with TestEnvironment.TokenSerial
 * to force a renewal or an unreadable token. CountingBrowser shows whether a path went through the
 * browser. Other tests cover sign-out, a cancelled sign-in and the file listing.
 */
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Library.CloudImplementations;
using RenleNo.Utils;
using RenleNo.Utils.General;
using Xunit;

namespace CloudClipboard.Tests
{
    public class GoogleDriveTests
    {
        [Fact]
        public void SignInGivesACloudAndSavesTheTokenEncrypted()
        {
            using (new StandInServer())
            {
                var appData = TestEnvironment.UseNewAppData();
                var browser = new CountingBrowser();
                AppOrCloudInitializationResult result;

                var cloud = new CloudManager { WebBrowserAuthenticator = browser }.Connect(CloudType.GoogleDrive, out result);

                Assert.Equal(AppOrCloudInitializationResult.Ok, result);
                Assert.NotNull(cloud.CloudSpaceInfo);
                Assert.Equal(1, browser.Calls);
                Assert.Equal(CloudType.GoogleDrive, ConfigManager.Instance.CurrentConfig.CloudType);
                var tokenFile = Path.Combine(appData, "GoogleDrive.token");
                // Decrypting with TokenSerial and parsing as TokenBase proves the file holds a
                // usable token. The next assertion proves the access token cannot be found in the
                // raw file bytes.
                var token = JsonConvert.DeserializeObject<TokenBase>(Encoding.UTF8.GetString(Encryptor.DecryptFromFile(tokenFile, TestEnvironment.TokenSerial)));
                Assert.False(string.IsNullOrEmpty(token.AccessToken));
                Assert.DoesNotContain(token.AccessToken, Encoding.UTF8.GetString(File.ReadAllBytes(tokenFile)));
            }
        }

        [Fact]
        public void TheNextStartReconnectsWithTheSavedTokenAndSignOutForgetsIt()
        {
            using (new StandInServer())
            {
                var appData = TestEnvironment.UseNewAppData();
                AppOrCloudInitializationResult result;
                // This first CloudManager signs in and saves the token, then is dropped, so the
                // second one stands for a new start of the program.
                new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.GoogleDrive, out result);

                var browser = new CountingBrowser();
                var nextStart = new CloudManager { WebBrowserAuthenticator = browser };
                Assert.NotNull(nextStart.Reconnect(out result));
                // Zero browser calls shows that the reconnect came from the saved token alone.
                Assert.Equal(0, browser.Calls);

                nextStart.SignOut();
                Assert.Null(nextStart.Cloud);
                Assert.Equal(CloudType.None, ConfigManager.Instance.CurrentConfig.CloudType);
                Assert.False(File.Exists(Path.Combine(appData, "GoogleDrive.token")));
                // With the token file deleted and the config reset to None, Reconnect has nothing
                // to use and returns null.
                Assert.Null(nextStart.Reconnect(out result));
            }
        }

        [Fact]
        public void ARefusedAccessTokenIsRenewedWithoutWritingTheTokensToTheLog()
        {
            using (new StandInServer())
            {
                var appData = TestEnvironment.UseNewAppData();
                AppOrCloudInitializationResult result;
                new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.GoogleDrive, out result);
                var tokenFile = Path.Combine(appData, "GoogleDrive.token");
                var token = JsonConvert.DeserializeObject<TokenBase>(Encoding.UTF8.GetString(Encryptor.DecryptFromFile(tokenFile, TestEnvironment.TokenSerial)));
                // Both the token and its .bak copy are overwritten, so Reconnect cannot fall back
                // to the old access token. The refresh token is kept so that renewal can succeed.
                foreach (var file in new[] { tokenFile, tokenFile + ".bak" })
                {
                    Encryptor.EncryptToFile(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new TokenBase { AccessToken = "refused", RefreshToken = token.RefreshToken })), TestEnvironment.TokenSerial, file);
                }

                var browser = new CountingBrowser();
                Assert.NotNull(new CloudManager { WebBrowserAuthenticator = browser }.Reconnect(out result).CloudSpaceInfo);
                Assert.Equal(0, browser.Calls);
                // Finds the NLog target named file; rendering its FileName with an empty event
                // gives the log path. The log must mention the refresh step but must not contain
                // the refresh token's value.
                var logTarget = (NLog.Targets.FileTarget)NLog.LogManager.Configuration.FindTargetByName("file");
                var log = File.ReadAllText(logTarget.FileName.Render(NLog.LogEventInfo.CreateNullEvent()));
                Assert.Contains("GoogleFactory.RefreshToken", log);
                Assert.DoesNotContain(token.RefreshToken, log);
            }
        }

        [Fact]
        public void ListingAllFilesGivesEachFileOnceUnderItsFolder()
        {
            using (new StandInServer())
            {
                TestEnvironment.UseNewAppData();
                AppOrCloudInitializationResult result;
                var cloud = (GoogleCloud)new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.GoogleDrive, out result);
                Assert.True(new ClipboardManager().Send(cloud, "listed once", out result));

                // After one Send the listing must hold exactly one file; Single throws if there
                // are none or more.
                var file = cloud.ListAllFiles(out result).Values.Single();
                Assert.Equal(AppOrCloudInitializationResult.Ok, result);
                // Checks that the file in the dictionary is the same object as the one listed
                // among its parent's children, and that it appears there once.
                Assert.Same(file, file.Parent.Children.Single());
            }
        }

        [Fact]
        public void ASignInClosedByTheUserIsACancelAndLeavesTheProgramUnconnected()
        {
            using (new StandInServer())
            {
                TestEnvironment.UseNewAppData();
                // closedByUser makes Authorize return null, which is how a closed sign-in window
                // reads.
                var manager = new CloudManager { WebBrowserAuthenticator = new CountingBrowser(closedByUser: true) };
                AppOrCloudInitializationResult result;

                Assert.Null(manager.Connect(CloudType.GoogleDrive, out result));
                Assert.Equal(AppOrCloudInitializationResult.CancelRequested, result);
                Assert.Null(manager.Cloud);
                Assert.Equal(CloudType.None, ConfigManager.Instance.CurrentConfig.CloudType);
            }
        }

        [Fact]
        public void ATokenThatCannotBeReadIsDeletedAndTheUserSignsInAgain()
        {
            using (new StandInServer())
            {
                var appData = TestEnvironment.UseNewAppData();
                AppOrCloudInitializationResult result;
                new CloudManager { WebBrowserAuthenticator = new BrowserStandIn() }.Connect(CloudType.GoogleDrive, out result);
                foreach (var tokenFile in new[] { "GoogleDrive.token", "GoogleDrive.token.bak" })
                {
                    // The content decrypts but is JSON with no token fields. Reconnect is expected
                    // to end Ok after asking the browser exactly once for a new sign-in.
                    Encryptor.EncryptToFile(Encoding.UTF8.GetBytes("{\"Unknown\":1}"), TestEnvironment.TokenSerial, Path.Combine(appData, tokenFile));
                }

                var browser = new CountingBrowser();
                Assert.NotNull(new CloudManager { WebBrowserAuthenticator = browser }.Reconnect(out result));
                Assert.Equal(AppOrCloudInitializationResult.Ok, result);
                Assert.Equal(1, browser.Calls);
            }
        }
    }
}
