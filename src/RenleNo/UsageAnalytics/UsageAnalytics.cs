/*
 * Each call writes one log line naming the cloud type, through the single shared instance. Nothing
 * is counted, stored or sent anywhere else.
 */
using RenleNo.BLTypes;
using RenleNo.Utils.Logging;

namespace RenleNo.UsageAnalytics
{
    /// <summary>
    /// Records the cloud sign-in events in the log.
    /// </summary>
    public class UsageAnalytics
    {
        public static readonly UsageAnalytics Instance = new UsageAnalytics();

        public void App_CloudSignIn(CloudType cloudType)
        {
            LogManager.Logger.Log("UsageAnalytics: signed in to {0}", cloudType);
        }

        public void App_CloudSignUp(CloudType cloudType)
        {
            LogManager.Logger.Log("UsageAnalytics: set up the app folder in {0}", cloudType);
        }
    }
}
