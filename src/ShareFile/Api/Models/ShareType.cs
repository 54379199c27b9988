namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [ComVisible(true)]
    public enum ShareType
    {
        /// <remarks />
        Request = 0,

        /// <remarks />
        Send = 1
    }

    // ShareType

    /// <remarks />
    [ComVisible(true)]
    public enum ShareSubType
    {
        /// <remarks />
        None = 0,

        /// <remarks />
        Email = 1
    }

    // ShareSubType
}
