using RenleNo.Library;
using RenleNo.BLTypes;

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
        /// Built once at type initialization and shared; each pairs a CloudType with that service's
        /// client id and secret above.
        /// </summary>
        public static readonly CloudSettings GoogleDriveCloudApiSettings = new CloudSettings(
            CloudType.GoogleDrive, GoogleCloudApiClientId, GoogleCloudApiClientSecret);
        public static readonly CloudSettings OneDriveCloudApiSettings = new CloudSettings(
            CloudType.OneDrive, OneDriveCloudApiClientId, OneDriveCloudApiClientSecret);
        public static readonly CloudSettings DropboxCloudApiSettings = new CloudSettings(
            CloudType.Dropbox, DropboxCloudApiClientId, DropboxCloudApiClientSecret);
        public static readonly CloudManager Instance = new CloudManager();
    }
}
