namespace ShareFile.Api.Models
{
    /// <remarks/>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum DeviceActionInitiatorRole
    {
        /// <remarks/>
        AccountAdmin ,

        /// <remarks/>
        DeviceOwner,

        /// <remarks/>
        DeviceUser,
    }
}
