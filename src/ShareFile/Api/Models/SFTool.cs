namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [ComVisible(true)]
    public enum SFTool
    {
        /// <remarks />
        DriveMapping = 1,

        /// <remarks />
        EnterpriseSync = 2,

        /// <remarks />
        FTP = 4,

        /// <remarks />
        Outlook = 8,

        /// <remarks />
        SFCLI = 16,

        /// <remarks />
        SFTP = 32,

        /// <remarks />
        SMTP = 64,

        /// <remarks />
        Sync = 128,

        /// <remarks />
        WebDAV = 256,

        /// <remarks />
        Widget = 512,

        /// <remarks />
        AndroidPhone = 536870913,

        /// <remarks />
        AndroidTablet = 536870914,

        /// <remarks />
        BlackberryPhone = 536870915,

        /// <remarks />
        BlackberryTablet = 536870916,

        /// <remarks />
        iPhone = 536870917,

        /// <remarks />
        iPad = 536870918,

        /// <remarks />
        ReceiverAndroid = 536870919,

        /// <remarks />
        ReceiveriOS = 536870920,

        /// <remarks />
        ReceiverMac = 536870921,

        /// <remarks />
        ReceiverWindows = 536870922,

        /// <remarks />
        WindowsPhone = 536870923,

        /// <remarks />
        Unknown = 536870924
    }
}
