namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum PreviewPlatform
    {
        /// <remarks/>
        Web = 0,
        /// <remarks/>
        WebAndMobile = 1,

        /// <remarks/>
        Mobile,

        /// <remarks/>
        All = 3,
    }

    // PreviewPlatform
}
