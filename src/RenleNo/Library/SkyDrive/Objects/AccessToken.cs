using System;

namespace RenleNo.Library.SkyDrive.Objects
{
    /// <summary>
    /// The token endpoint's answer, saved as the OneDrive token.
    /// </summary>
    [Serializable]
    public class AccessToken
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
    }
}
