namespace ShareFile.Api.Models
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Specifies event types
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum EnsEventType
    {
        /// <summary>
        /// All (0x7) equals Create | Update | Delete, that is 1 | 2 | 4. A new bit falls outside
        /// All unless All is widened.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// New resource is created
        /// </summary>
        Create= 0x01,

        /// <summary>
        /// Resource is updated
        /// </summary>
        Update= 0x02,

        /// <summary>
        /// Resource is deleted
        /// </summary>
        Delete = 0x04,

        /// <summary>
        /// All event types
        /// </summary>
        All = 0x7
    }
}
