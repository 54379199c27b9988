namespace ShareFile.Api.Models
{
    #region using

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <remarks/>
    [Flags]
    [ComVisible(true)]
    public enum PreviewStatus
    {
        /// <remarks/>
        None = 0,

        /// <remarks/>
        HasThumb = 1,

        /// <remarks/>
        HasPreview = 2,

        /// <remarks/>
        CanImgThumb = 4,

        /// <remarks/>
        CanDocThumb = 8,

        /// <remarks/>
        CanDocPreview = 16,

        /// <remarks/>
        RequiresPreview = 32,

        /// <remarks/>
        Processing = 64,

        /// <remarks/>
        Failed = 128,
    }
}
