/*
 * Maps each cloud type to the name shown to users; LocalDrive is shown as "NAS".
 */
using RenleNo.BLTypes;

namespace RenleNo.Library
{
    public static class CloudDisplayNamesExtension
    {
        public static string ToDisplayString(this CloudType cloudType)
        {
            switch (cloudType)
            {
                case CloudType.Dropbox: return "Dropbox";
                case CloudType.Box: return "Box";
                case CloudType.GoogleDrive: return "Google Drive";
                case CloudType.OneDrive: return "OneDrive";
                case CloudType.OneDriveBusiness: return "OneDrive for Business";
                case CloudType.Amazon: return "Amazon S3";
                case CloudType.CitrixShareFile: return "Citrix ShareFile";
                case CloudType.LocalDrive: return "NAS";
                // Any value without a case here yields an empty string rather than an exception,
                // so callers get blank text for an unknown type.
                default: return "";
            }
        }
    }
}
