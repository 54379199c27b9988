/*
 * The two ways a backup can be triggered: automatic or manual.
 */
namespace RenleNo.BLTypes
{
    public enum BackupType
    {
        Automatic,
        Manual
    }
}
