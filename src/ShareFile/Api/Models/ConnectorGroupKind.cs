namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum ConnectorGroupKind
    {
        /// <remarks/>
        Cloud,

        /// <remarks/>
        Zone,

        /// <remarks/>
        SDK,

        /// <remarks/>
        Agent,
    }
}
