namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks/>
    [ComVisible(true)]
    public enum PinLockType
    {
        /// <remarks/>
        None = -1,
        
        /// <remarks/>
        UserSelected = 0,
        /// <remarks/>
        Numeric = 1,

        /// <remarks/>
        Alphanumeric = 2,
    }
}
