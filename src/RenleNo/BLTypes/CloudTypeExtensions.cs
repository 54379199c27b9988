/*
 * Reports whether a backup already running may be stopped for a cloud type; only GoogleDrive
 * returns false, and any type with no case here, such as OneDriveBusiness or CitrixShareFile,
 * falls to the default of true.
 */
namespace RenleNo.BLTypes
{
    public static class CloudTypeExtensions
    {
        public static bool IsSafeToStopBackupInProgress(this CloudType cloudType)
        {
            switch (cloudType)
            {
                case CloudType.Dropbox: return true;
                case CloudType.Box: return true;
                case CloudType.GoogleDrive: return false;
                case CloudType.OneDrive: return true;
                case CloudType.Amazon: return true;
                case CloudType.LocalDrive: return true;
                default: return true;
            }
        }
    }
}
