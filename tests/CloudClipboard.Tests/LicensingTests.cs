/*
 * Checks the licence gate in MainForm and LicensingManager, using activation.dat files written
 * straight into a fresh app-data folder. ProxyScope routes the program's plain-HTTP requests to
 * the StandInServer process, so calls to the licence server fail. A trial older than 30 days, a
 * failed check, and an empty or refused key all keep the gate closed. None of them leaves a
 * licence file behind.
 */
using System;
using System.IO;
using CloudClipboard.Infrastructure;
using Newtonsoft.Json;
using Xunit;

namespace CloudClipboard.Tests
{
    /// <summary>
    /// The licence server refuses every request here, through the stand-in server as proxy.
    /// </summary>
    public class LicensingTests
    {
        /// <summary>
        /// Writes the JSON that the licensing code reads as a trial activation. The id is random;
        /// these tests only depend on the date.
        /// </summary>
        private static void SaveActivation(string appData, DateTime activatedOn)
        {
            Directory.CreateDirectory(appData);
            var activation = new AppUserActivationDTO { AppUserActivationId = Guid.NewGuid().ToString(), ActivatedOn = activatedOn };
            File.WriteAllText(Path.Combine(appData, "activation.dat"), JsonConvert.SerializeObject(activation));
        }

        [Fact]
        public void AnActivationOlderThan30DaysIsAnExpiredTrialAndKeepsTheGateClosed()
        {
            var appData = TestEnvironment.UseNewAppData();
            // Thirty-one days back is one day past the 30-day trial.
            SaveActivation(appData, DateTime.Now.AddDays(-31));

            var context = LicensingManager.Instance.CheckLicense();
            string status;

            Assert.True(context.IsTrial);
            Assert.True(context.IsExpired);
            Assert.False(MainForm.CheckLicense(out status));
            Assert.Equal("The trial has expired.", status);
        }

        [Fact]
        public void ACheckThatFailsKeepsTheGateClosedAndSavesNothing()
        {
            using (var server = new StandInServer())
            using (new ProxyScope(server.Url))
            {
                var appData = TestEnvironment.UseNewAppData();
                string status;

                // With the server refusing, LicensingManager.CheckLicense throws
                // ArgumentNullException. MainForm.CheckLicense reports the same case as false with
                // a status message instead of throwing.
                Assert.Throws<ArgumentNullException>(() => LicensingManager.Instance.CheckLicense());
                Assert.False(MainForm.CheckLicense(out status));
                Assert.Equal("The licence could not be checked; the log tells why.", status);
                Assert.False(File.Exists(Path.Combine(appData, "activation.dat")));
            }
        }

        [Fact]
        public void AnEmptyOrRefusedKeyDoesNotActivate()
        {
            using (var server = new StandInServer())
            using (new ProxyScope(server.Url))
            {
                var appData = TestEnvironment.UseNewAppData();
                string message;

                Assert.False(MainForm.ActivateLicense(" ", out message));
                Assert.Equal("Enter a licence key.", message);

                // An expired activation is saved after the empty-key attempt. The final check then
                // shows that a refused key leaves the trial expired and writes no license.dat.
                SaveActivation(appData, DateTime.Now.AddDays(-31));
                Assert.False(MainForm.ActivateLicense("AAAA-BBBB-CCCC", out message));
                Assert.Equal("The key could not be activated.", message);
                Assert.False(File.Exists(Path.Combine(appData, "license.dat")));
                Assert.True(LicensingManager.Instance.CheckLicense().IsExpired);
            }
        }
    }
}
