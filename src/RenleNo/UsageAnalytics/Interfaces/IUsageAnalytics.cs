/*
 * Records usage events for analytics. StartTracking takes the drive manufacturer, StopTracking
 * takes no arguments, and there is one method per event kind. App_ methods cover startup,
 * licensing, settings changes, update checks and installs, drive resets, exceptions, and cloud
 * sign-up, sign-in and sign-out. Backup_ and Restore_ methods report the start, the completion
 * with counts and sizes, or the failure of a run. Settings flags arrive as Boolean values and
 * languages as strings rather than LanguageTypes.
 */
namespace RenleNo.UsageAnalytics.Interfaces
{
    using System;
    using System.IO;
    using RenleNo.BLTypes;

    public interface IUsageAnalytics
    {
        void StartTracking(string driveManufacturer);
        void StopTracking();


        //backup related
        void App_Start(string driveSerialNumber, CloudType cloudType, BackupType backupType, string language, Boolean bDriveSecurity, Boolean bEncryption, Boolean bAutoUpdates, string[] foldersNotToBackup);
        void TrackDriveConnected(string driveSerialNumber);
        void App_LicenseInfo(AppUseType appUseType);
        void App_SettingsChange_CloudType(CloudType cloudType);
        /// <summary>
        /// A backup-scope change is reported as two folder lists, one included and one excluded.
        /// </summary>
        void App_SettingsChange_WhatToBackup(string[] foldersToBackup, string[] foldersNotToBackup);
        void App_SettingsChange_Language(string language);
        void App_SettingsChange_DriveSecurity(Boolean bDriveSecurity);
        void App_SettingsChange_Encryption(Boolean bEncryption);
        void App_SettingsChange_AutoUpdates(Boolean bAutoUpdates);
        void App_UpdateCheck(Boolean bManual);
        void App_UpdateCheckFailed(string message);

        void App_Update(Boolean bAgreed);
        void App_UpdateFailed(string message);

        void App_DriveReset();

        /// <summary>
        /// The class and method names are supplied by the caller rather than taken from the
        /// exception.
        /// </summary>
        void App_Exception(string className, string methodName, Exception ex);

        void App_CloudSignUp(CloudType cloudType);
        void App_CloudSignIn(CloudType cloudType);
        void App_SignOutAndExit(CloudType cloudType);

        void Info_CloudAvailableSpace(CloudType cloudType, long cloudAvailableSpace);

        void Backup_Started(CloudType cloudType);
        /// <summary>
        /// Counts are int and byte totals are long, given separately for added, updated and failed
        /// files.
        /// </summary>
        void Backup_Completed(CloudType cloudType, TimeSpan backupTime, int filesToBackup, int filesAddedToCloud, long addedFilesSize, int filesUpdatedOnCloud, long updatedFilesSize, int filesFailed, long filesFailedSize);
        void Backup_Failed(CloudType cloudType, string message);

        //restore related
        void Restore_Started(CloudType cloudType, DriveType restoreTarget);
        /// <summary>
        /// Unlike Backup_Completed, this reports no size for failed files and names the restore
        /// target with System.IO.DriveType.
        /// </summary>
        void Restore_Completed(CloudType cloudType, DriveType restoreTarget, TimeSpan restoreTime, int filesToRestore, int filesRestored, long filesRestoredSize, int filesFailed);
        void Restore_Failed(CloudType cloudType, string message);
    }
}
