namespace ShareFile.Api.Models
{
    #region using

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [Flags]
    [ComVisible(true)]
    public enum ZoneService
    {
        /// <remarks />
        None = 0x00,

        /// <remarks />
        StorageZone = 0x01,

        /// <remarks />
        NetworkShareConnector = 0x02,

        /// <remarks />
        SharepointConnector = 0x04,

        /// <remarks />
        AzureStorageZone = 0x08,

        /// <remarks />
        SharePointOnlineConnector = 0x10,

        /// <remarks />
        BoxConnector = 0x20,

        /// <remarks />
        DropboxConnector = 0x40,

        /// <remarks />
        OneDriveConnector = 0x80,

        /// <remarks />
        GoogleDriveConnector = 0x100,

        /// <remarks />
        ExchangeConnector = 0x200,

        /// <remarks />
        GenericConnector = 0x400,

        /// <remarks />
        OneDriveBusinessConnector = 0x800
    }
}
