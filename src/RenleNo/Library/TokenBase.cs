using System;

namespace RenleNo.Library
{
    /// <summary>
    /// Its public members are the saved token's JSON.
    /// </summary>
    [Serializable]
    public class TokenBase
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
