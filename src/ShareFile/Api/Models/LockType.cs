namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Nature of locking the item
    /// </summary>
    [ComVisible(true)]
    public enum LockType
    {
        /// <summary>
        /// Soft locking the item
        /// </summary>
        SoftLock = 1
    }
}
