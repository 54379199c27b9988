/*
 * A serializable settings object with an Id and a Token string, both null until set.
 */
using System;

namespace RenleNo.Library.SkyDrive 
{
    [Serializable]

    public class SkydriveSettings
    {
        public string Id { get; set; }

        public string Token { get; set; }

        public SkydriveSettings()
        {
        }
    }
}
