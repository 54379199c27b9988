namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [ComVisible(true)]
    public enum UserRole
    {
        /// <remarks />
        Client = 0x01,

        /// <remarks />
        Employee = 0x02,

        /// <remarks />
        MasterAdmin = 0x03,

        /// <remarks />
        SuperUser = 0x04,

        /// <remarks />
        CanChangePassword = 0x0A,

        /// <remarks />
        CanManageMySettings = 0x0B,

        /// <remarks />
        CanUseFileBox = 0x1E,

        /// <remarks />
        CanManageUsers = 0x1F,

        /// <remarks />
        CanCreateFolders = 0x20,

        /// <remarks />
        CanUseDropBox = 0x21,

        /// <remarks />
        CanSelectFolderZone = 0x22,

        /// <remarks />
        CreateNetworkShareConnectors = 0x23,

        /// <remarks />
        CreateSharePointConnectors = 0x24,

        /// <remarks />
        CreateSharePointOnlineConnectors = 0x25,

        /// <remarks />
        CreateOneDriveConnectors = 0x26,

        /// <remarks />
        CreateExchangeConnectors = 0x27,

        /// <remarks />
        CreateBoxConnectors = 0x28,

        /// <remarks />
        CreateDropboxConnectors = 0x29,

        /// <remarks />
        CreateGoogleDriveConnectors = 0x2A,

        /// <remarks />
        CreateOneDriveBusinessConnectors = 0x2B,

        /// <remarks />
        AdminAccountPolicies = 0x32,

        /// <remarks />
        AdminBilling = 0x33,

        /// <remarks />
        AdminBranding = 0x34,

        /// <remarks />
        AdminChangeFolderPay = 0x35,

        /// <remarks />
        AdminChangePlan = 0x36,

        /// <remarks />
        AdminFileBoxAccess = 0x37,

        /// <remarks />
        AdminManageEmployees = 0x38,

        /// <remarks />
        AdminRemoteUploadForms = 0x39,

        /// <remarks />
        AdminReporting = 0x3A,

        /// <remarks />
        AdminSharedDistGroups = 0x3B,

        /// <remarks />
        AdminSharedAddressBook = 0x3C,

        /// <remarks />
        AdminViewVdrAnalytics = 0x3D,

        /// <remarks />
        AdminViewReceipts = 0x3E,

        /// <remarks />
        AdminDelegate = 0x3F,

        /// <remarks />
        AdminManageDropBox = 0x40,

        /// <remarks />
        AdminManageFolderTemplates = 0x41,

        /// <remarks />
        AdminEmailMessages = 0x42,

        /// <remarks />
        AdminSSO = 0x43,

        /// <remarks />
        AdminSuperGroup = 0x44,

        /// <remarks />
        AdminZones = 0x45,

        /// <remarks />
        AdminCreateSharedGroups = 0x46,

        /// <remarks />
        AdminArchivedSearch = 0x47,

        /// <remarks />
        AdminConnectors = 0x48
    }

    // UserRole
}
