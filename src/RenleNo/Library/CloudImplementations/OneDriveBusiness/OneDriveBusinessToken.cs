using System;
using RenleNo.Storage;

namespace RenleNo.Library.CloudImplementations.OneDriveBusiness
{
    /// <summary>
    /// Contains information necessary to connect to a user's OneDrive for Business cloud.
    /// </summary>
    [Serializable]
    public class OneDriveBusinessToken : TokenBase
    {
        /// <summary>
        /// OneDrive for Business server URL
        /// </summary>
        public string LibraryURL { get; set; }

        /// <summary>
        /// Username to use when logging in to the cloud.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password to use when logging in to the cloud.
        /// </summary>
        public string Password { get; set; }
    }
}
