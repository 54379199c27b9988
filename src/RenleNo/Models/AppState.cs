/*
 * The lifecycle states of the app, covering drive connection, general processing and backups, with
 * Terminated as the first, zero-valued member.
 */
namespace RenleNo.Models
{
    public enum AppState
    {
        Terminated,
        DriveNotConnected,
        DriveConnected,
        AppProcessing,
        AppProcessingComplete,
        AppProcessingFailed,
        BackupInProgress,
        BackupComplete,
        BackupFailed,
        BackupPaused
    }
}
