/*
 * Lists the storage backends that can be selected, plus None and a local drive.
 */
namespace RenleNo.BLTypes
{
    public enum CloudType
    {
        None,
        Dropbox,
        Box,
        GoogleDrive,
        OneDrive,
        Amazon,
        LocalDrive,
        OneDriveBusiness,
        CitrixShareFile,
    }
}
