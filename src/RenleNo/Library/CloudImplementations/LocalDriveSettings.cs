using System;

namespace RenleNo.Library.CloudImplementations
{
    /// <summary>
    /// A network folder and the credentials that open it.
    /// </summary>
    [Serializable]
    public class LocalDriveSettings
    {
        public string Path { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
