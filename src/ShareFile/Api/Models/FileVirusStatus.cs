namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum FileVirusStatus
    {
        /// <remarks/>
        VirusWarning = -1,
        /// <remarks/>
        NotScanned = 0,

        /// <remarks/>
        Clean = 1,
    }
}
