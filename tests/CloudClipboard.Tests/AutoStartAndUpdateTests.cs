/*
 * Tests two singletons by their real side effects. AutoStartManager's per-user Run registry value
 * and the saved AutoStartWindows setting must agree after ApplyOnStart and each SetAutoStart call.
 * UpdatingManager is pointed, inside a ProxyScope, at a StandInServer offering a chosen version
 * string. The auto-start test writes to the current user's registry, so its finally block turns
 * auto-start off again even when an assertion fails.
 */
using System;
using CloudClipboard.Infrastructure;
using Microsoft.Win32;
using Xunit;

namespace CloudClipboard.Tests
{
    public class AutoStartAndUpdateTests
    {
        /// <summary>
        /// Returns null when the Run key does not exist, and also when the key exists but holds no
        /// value named RunValueName.
        /// </summary>
        private static object RunValue()
        {
            using (var runKey = Registry.CurrentUser.OpenSubKey(AutoStartManager.RunKeyPath))
            {
                return runKey == null ? null : runKey.GetValue(AutoStartManager.RunValueName);
            }
        }

        [Fact]
        public void TheRunValueFollowsTheCheckBoxAndTheSavedConfig()
        {
            TestEnvironment.UseNewAppData();
            try
            {
                // The expected value wraps ExePath in double quotes.
                Assert.True(AutoStartManager.Instance.ApplyOnStart());
                Assert.Equal("\"" + AppPathManager.Instance.ExePath + "\"", RunValue());
                Assert.True(ConfigManager.Instance.CurrentConfig.AutoStartWindows);

                AutoStartManager.Instance.SetAutoStart(false);
                Assert.Null(RunValue());
                Assert.False(ConfigManager.Instance.CurrentConfig.AutoStartWindows);
                // After the setting is switched off, ApplyOnStart returns false and leaves the Run
                // value absent, so the saved config, not only the registry, decides the outcome.
                Assert.False(AutoStartManager.Instance.ApplyOnStart());
                Assert.Null(RunValue());

                AutoStartManager.Instance.SetAutoStart(true);
                Assert.NotNull(RunValue());
            }
            finally
            {
                AutoStartManager.Instance.SetAutoStart(false);
            }
        }

        [Fact]
        public void ANewVersionIsFoundOnlyWhenTheServerOffersOne()
        {
            var own = new Version(UpdatingManager.Instance.GetCurrentVersion());
            // Only the build part is raised, so a current version of 1.2.3 gives 1.2.4, which must
            // count as newer.
            var newer = new Version(own.Major, own.Minor, own.Build + 1).ToString();
            using (var server = new StandInServer(newer))
            using (new ProxyScope(server.Url))
            {
                Assert.True(UpdatingManager.Instance.CheckNewVersion());
                Assert.Equal(newer, UpdatingManager.Instance.GetLatestVersion());
            }
            // A server offering exactly the current version must not count as an update.
            using (var server = new StandInServer(own.ToString()))
            using (new ProxyScope(server.Url))
            {
                Assert.False(UpdatingManager.Instance.CheckNewVersion());
            }
            // The server here is given no version. After this check, GetLatestVersion(false) must
            // return null.
            using (var server = new StandInServer())
            using (new ProxyScope(server.Url))
            {
                Assert.False(UpdatingManager.Instance.CheckNewVersion());
                Assert.Null(UpdatingManager.Instance.GetLatestVersion(false));
            }
        }
    }
}
