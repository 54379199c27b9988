namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks/>
    [ComVisible(true)]
    public enum ClientCapability
    {
        /// <remarks/>
        HardLock,
    }
}
