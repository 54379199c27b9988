/*
 * Holds the user's settings and the connected drive's identity, exposing each as a read-only
 * property. Changes go through Set methods. Each setting's Set method returns a value of that
 * setting's type and takes an optional FormPosition. The drive root path has its own pair of
 * calls, one for when a drive connects and one for when it disconnects.
 */
namespace RenleNo.Settings
{
    using BLTypes;

    public interface ISettingsChangeHandler
    {
        string DriveRootPath { get; }

        string DriveName { get; }

        string DeviceId { get; }

        BackupType BackupType { get; }

        CloudType CloudType { get;}

        CloudType SetCloudType(CloudType cloudType, FormPosition callingFormPosition = null);


        WhatToBackup WhatToBackup { get; }

        /// <summary>
        /// Unlike the other setters, this one also needs the drive serial number.
        /// </summary>
        WhatToBackup SetWhatToBackup(WhatToBackup whatToBackup, string driveSerialNumber, FormPosition callingFormPosition = null);
        
        /// <summary>
        /// This has no setter here and is read separately from WhatToBackup.
        /// </summary>
        string[] FoldersNotToBackup { get; }
        

        bool UseAntivirus { get; }

        bool SetUseAntivirus(bool useAntivirus, FormPosition callingFormPosition = null);
        

        bool SuppressTrayNotifications { get; }

        bool SetSuppressTrayNotifications (bool suppressTrayNotifications, FormPosition callingFormPosition = null);


        bool UseEncryption { get; }

        bool SetUseEncryption(bool useEncryption, FormPosition callingFormPosition = null);


        bool AutoUpdates { get; }

        bool SetAutoUpdates(bool autoUpdates, FormPosition callingFormPosition = null);


        LanguageTypes Language { get; }

        LanguageTypes SetLanguage(LanguageTypes language, FormPosition callingFormPosition = null);

        /// <summary>
        /// Takes the new drive root path, while the method below takes no arguments and resets it.
        /// </summary>
        void SetDrivePathOnDriveConnected(string driveRootPath);
        void ResetDrivePathOnDriveDisconnected();
    }
}
