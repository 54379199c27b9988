namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum ZoneType
    {
        /// <remarks/>
        Private = 0,
        /// <remarks/>
        Public = 1,

        /// <remarks/>
        PrivateZeroKnowledge = 2,

        /// <remarks/>
        CitrixManaged = 3,

        /// <remarks/>
        PrivateCitrixManaged = 4,
    }
}
