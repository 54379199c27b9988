namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks />
    [ComVisible(true)]
    public enum ODataObjectType
    {
        /// <remarks />
        ComplexType = 0,

        /// <remarks />
        Entity = 1
    }
}
