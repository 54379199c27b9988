/*
 * Holds the cloud settings, two token file paths and a callback URL, all set in the constructor;
 * after that only ChangeFileDrive alters anything, and it rewrites TokenFile alone.
 */
namespace RenleNo.Library
{
    public class TokenSettings
    {
        public CloudSettings CloudSettings { get; private set; }
        public string TokenFile { get; private set; }
        public string TokenFile2 { get; private set; }
        public string CallbackUrl { get; private set; }

        public TokenSettings(CloudSettings cloudSettings, string tokenFile, string tokenFile2, string callbackUrl)
        {
            CloudSettings = cloudSettings;
            TokenFile = tokenFile;
            TokenFile2 = tokenFile2;
            CallbackUrl = callbackUrl;
        }

        /// <summary>
        /// Replaces the root of TokenFile: with TokenFile C:\data\t.bin and newDrive D:\, the root
        /// C:\ is cut off and the result is D:\data\t.bin.
        /// </summary>
        public void ChangeFileDrive(string newDrive)
        {
            var driveRoot = System.IO.Path.GetPathRoot(TokenFile) ?? "";
            TokenFile = System.IO.Path.Combine(newDrive, TokenFile.Substring(driveRoot.Length));
        }
    }
}
