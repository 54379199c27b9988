/*
 * The two Google Drive visibility levels, public and private, written in upper case.
 */
namespace RenleNo.Library.CloudImplementations.GoogleDrive
{
    public enum GoogleDriveVisibility
    {
        PUBLIC,
        PRIVATE
    }
}
