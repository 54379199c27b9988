namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [ComVisible(true)]
    public enum TreeMode
    {
        /// <remarks />
        Standard = 0,

        /// <remarks />
        Copy = 1,

        /// <remarks />
        Move = 2,

        /// <remarks />
        Sync = 3,

        /// <remarks />
        Manage = 4
    }

    // TreeMode
}
