using Microsoft.Win32;

namespace CloudClipboard.Infrastructure
{
    /// <summary>
    /// Starts the program with Windows through the current user's Run key.
    /// </summary>
    public class AutoStartManager
    {
        public static readonly AutoStartManager Instance = new AutoStartManager();

        public const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string RunValueName = "CloudClipboard";

        /// <summary>
        /// On the first start, starting with Windows is turned on; the saved choice is returned.
        /// </summary>
        public bool ApplyOnStart()
        {
            var autoStart = ConfigManager.Instance.CurrentConfig.AutoStartWindows;
            if (autoStart == null)
            {
                SetAutoStart(true);
                return true;
            }
            return autoStart.Value;
        }

        public void SetAutoStart(bool enabled)
        {
            using (var runKey = Registry.CurrentUser.CreateSubKey(RunKeyPath))
            {
                if (enabled)
                {
                    runKey.SetValue(RunValueName, "\"" + AppPathManager.Instance.ExePath + "\"");
                }
                else
                {
                    runKey.DeleteValue(RunValueName, false);
                }
            }

            var config = ConfigManager.Instance.CurrentConfig;
            config.AutoStartWindows = enabled;
            ConfigManager.Instance.SaveConfig(config);
        }
    }
}
