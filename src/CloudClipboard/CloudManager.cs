/*
 * Connects the program to one cloud storage service chosen by type and remembers that choice in
 * the config. CreateCloudFactory picks the service's settings and factory and wraps them with a
 * token manager whose token file lives in local app data. Connect asks that chain for a cloud, and
 * only a successful answer replaces the stored token manager, type and cloud and saves the type.
 * Reconnect repeats Connect for the saved type, and SignOut deletes the token and resets
 * everything to None.
 */
using System;
using RenleNo.Library;
using RenleNo.BLTypes;
using RenleNo.Library.CloudImplementations;
using RenleNo.Storage;
using RenleNo.Utils;
using RenleNo.Utils.Logging;
using RenleNo.Utils.Web;

namespace CloudClipboard
{
    public class CloudManager
    {
        const string GoogleCloudApiClientId = "YOUR_GOOGLE_CLIENT_ID";
        const string GoogleCloudApiClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";

        const string OneDriveCloudApiClientId = "YOUR_ONEDRIVE_CLIENT_ID";
        const string OneDriveCloudApiClientSecret = "YOUR_ONEDRIVE_CLIENT_SECRET";

        const string DropboxCloudApiClientId = "YOUR_DROPBOX_CLIENT_ID";
        const string DropboxCloudApiClientSecret = "YOUR_DROPBOX_CLIENT_SECRET";

        /// <summary>
        /// Where the sign-in pages send the browser back; the response catchers read the answer
        /// from this address before it loads, so nothing has to serve it.
        /// </summary>
        const string CallbackUrl = "http://localhost/CloudClipboard/signin";

        public static readonly CloudSettings GoogleDriveCloudApiSettings = new CloudSettings(
            CloudType.GoogleDrive, GoogleCloudApiClientId, GoogleCloudApiClientSecret);
        public static readonly CloudSettings OneDriveCloudApiSettings = new CloudSettings(
            CloudType.OneDrive, OneDriveCloudApiClientId, OneDriveCloudApiClientSecret);
        public static readonly CloudSettings DropboxCloudApiSettings = new CloudSettings(
            CloudType.Dropbox, DropboxCloudApiClientId, DropboxCloudApiClientSecret);
        public static readonly CloudManager Instance = new CloudManager();

        /// <summary>
        /// Token manager of the connected cloud, kept only after a successful Connect, so SignOut
        /// deletes that cloud's token.
        /// </summary>
        private TokenManager _tokenManager;

        /// <summary>
        /// Shows the sign-in pages of Google Drive and Dropbox.
        /// </summary>
        public IWebBrowserAuthenticator WebBrowserAuthenticator { get; set; }

        /// <summary>
        /// Shows the sign-in page of OneDrive.
        /// </summary>
        public ISkyDriveAuthentificator SkyDriveAuthentificator { get; set; }

        /// <summary>
        /// The connected cloud, or null.
        /// </summary>
        public Cloud Cloud { get; private set; }

        public CloudType CloudType { get; private set; }

        /// <summary>
        /// Builds a fresh factory chain on each call. The authenticator properties are read here,
        /// so they need to be set before Connect. The token manager goes out separately so Connect
        /// can keep it only when the connection works.
        /// </summary>
        private CachingCloudFactory CreateCloudFactory(CloudType cloudType, out TokenManager tokenManager)
        {
            ILog logger = LogManager.Logger;
            CloudSettings settings;
            CloudFactory factory;
            switch (cloudType)
            {
                case CloudType.GoogleDrive:
                    settings = GoogleDriveCloudApiSettings;
                    // Only Google Drive gets a web layer and OAuth built here from the app key and
                    // secret; the other two factories take just an authenticator and the logger.
                    var web = new WebImplementation(logger);
                    var oAuth = new OAuth(web, new TokenFactory(), settings.AppKey, settings.AppSecret, logger);
                    factory = new GoogleFactory(web, oAuth, WebBrowserAuthenticator, logger);
                    break;
                case CloudType.OneDrive:
                    settings = OneDriveCloudApiSettings;
                    factory = new SkyDriveFactory(logger, SkyDriveAuthentificator);
                    break;
                case CloudType.Dropbox:
                    settings = DropboxCloudApiSettings;
                    factory = new DropboxFactory(WebBrowserAuthenticator, logger);
                    break;
                default:
                    // None falls here too, which is why Reconnect checks for None before calling
                    // Connect.
                    throw new ArgumentOutOfRangeException("cloudType", cloudType, "The program offers no such cloud.");
            }

            // The enum name makes the file name, e.g. GoogleDrive gives GoogleDrive.token, with
            // GoogleDrive.token.bak as its backup beside it.
            var tokenFile = AppPathManager.Instance.NavigateAppDataPath(cloudType + ".token");
            var tokenSettings = new TokenSettings(settings, tokenFile, tokenFile + ".bak", CallbackUrl);
            tokenManager = new SysTokenManager(new SysImplementation(), factory, tokenSettings, logger);
            return new CachingCloudFactory(tokenManager, factory, logger);
        }

        /// <summary>
        /// Connects with the saved token, or signs in when there is none; on success the choice
        /// is saved, so the next start connects again.
        /// </summary>
        public Cloud Connect(CloudType cloudType, out AppOrCloudInitializationResult result)
        {
            TokenManager tokenManager;
            var cloudWrapper = CreateCloudFactory(cloudType, out tokenManager).GetCloud();
            result = cloudWrapper.AppOrCloudInitializationResult;
            // On failure the result says why, and the earlier Cloud, CloudType and token manager
            // are left as they were.
            if (cloudWrapper.Cloud == null)
            {
                return null;
            }

            _tokenManager = tokenManager;
            CloudType = cloudType;
            Cloud = cloudWrapper.Cloud;
            SaveCloudType(cloudType);
            return Cloud;
        }

        /// <summary>
        /// Connects the cloud saved in the config, if any.
        /// </summary>
        public Cloud Reconnect(out AppOrCloudInitializationResult result)
        {
            // With no saved cloud the caller gets null together with Ok, which means there was
            // nothing to reconnect rather than a failure.
            result = AppOrCloudInitializationResult.Ok;
            // CurrentConfig reads the file from disk on each access.
            var cloudType = ConfigManager.Instance.CurrentConfig.CloudType;
            return cloudType == CloudType.None ? null : Connect(cloudType, out result);
        }

        /// <summary>
        /// Forgets the connected cloud and its token.
        /// </summary>
        public void SignOut()
        {
            // Before any successful Connect there is no token manager, so only the state and the
            // config are reset.
            if (_tokenManager != null)
            {
                _tokenManager.DeleteToken();
            }
            _tokenManager = null;
            Cloud = null;
            CloudType = CloudType.None;
            SaveCloudType(CloudType.None);
        }

        /// <summary>
        /// Loads the whole config, changes one field and writes it back, so AutoStartWindows keeps
        /// its saved value.
        /// </summary>
        private static void SaveCloudType(CloudType cloudType)
        {
            var config = ConfigManager.Instance.CurrentConfig;
            config.CloudType = cloudType;
            ConfigManager.Instance.SaveConfig(config);
        }
    }
}
