namespace ShareFile.Api.Models
{
    /// <summary>
    /// The type of device log entry action
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum DeviceLogEntryAction
    {
        /// <remarks/>
        OpenGeneric ,

        /// <remarks/>
        OpenExternal ,

        /// <remarks/>
        OpenPreview,

        /// <remarks/>
        ShareSocial ,
    }
}
