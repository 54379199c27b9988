using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Utils;
using Xunit;

namespace CloudClipboard.Tests
{
    public class ClipboardTests
    {
        /// <summary>
        /// Two computers signed in to the same account, each with its own app-data folder.
        /// </summary>
        internal static void ConnectTwice(CloudType cloudType, out Cloud first, out Cloud second)
        {
            AppOrCloudInitializationResult result;
            var browser = new BrowserStandIn();
            TestEnvironment.UseNewAppData();
            first = new CloudManager { WebBrowserAuthenticator = browser, SkyDriveAuthentificator = browser }.Connect(cloudType, out result);
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
            TestEnvironment.UseNewAppData();
            second = new CloudManager { WebBrowserAuthenticator = browser, SkyDriveAuthentificator = browser }.Connect(cloudType, out result);
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
        }

        /// <summary>
        /// Sends from one computer, receives on the other, and checks that neither side repeats
        /// itself.
        /// </summary>
        internal static void SendAndReceive(Cloud first, Cloud second)
        {
            var sender = new ClipboardManager();
            var receiver = new ClipboardManager();
            AppOrCloudInitializationResult result;

            Assert.Null(receiver.Receive(second, out result));
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);

            Assert.True(sender.Send(first, "copied on the first computer", out result));
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
            Assert.NotNull(sender.LastSent);

            var received = receiver.Receive(second, out result);
            Assert.Equal(AppOrCloudInitializationResult.Ok, result);
            Assert.Equal("copied on the first computer", received.Data);
            Assert.Equal(ClipboardManager.CreateTextState("copied on the first computer").Hash, received.Hash);
            Assert.NotNull(receiver.LastReceived);

            // The received text, now on the second clipboard, is not sent back, and the same
            // cloud file is not applied twice; the sender does not take its own text back.
            Assert.False(receiver.Send(second, "copied on the first computer", out result));
            Assert.Null(receiver.Receive(second, out result));
            Assert.Null(sender.Receive(first, out result));
            Assert.False(sender.Send(first, "copied on the first computer", out result));

            Assert.True(receiver.Send(second, "and an answer from the second", out result));
            Assert.Equal("and an answer from the second", sender.Receive(first, out result).Data);
        }

        [Fact]
        public void TextSentFromOneComputerIsReceivedOnAnotherThroughGoogleDrive()
        {
            using (new StandInServer())
            {
                Cloud first, second;
                ConnectTwice(CloudType.GoogleDrive, out first, out second);
                SendAndReceive(first, second);
            }
        }
    }
}
