/*
 * Holds the app key, secret and optional redirect URL for one cloud type; only the constructors
 * set the values, and AmazonSettings adds a bucket name with the type fixed to Amazon.
 */
using RenleNo.BLTypes;

namespace RenleNo.Library
{
    [System.Serializable]
    public class CloudSettings
    {
        public CloudType CloudType { get; private set; }
        public string AppKey { get; private set; }
        public string AppSecret { get; private set; }
        public string RedirectUrl { get; private set; }

        /// <summary>
        /// This form leaves RedirectUrl null.
        /// </summary>
        public CloudSettings(CloudType cloudType, string appKey, string appSecret)
        {
            this.CloudType = cloudType;
            this.AppKey = appKey;
            this.AppSecret = appSecret;
        }

        /// <summary>
        /// Chains to the three-argument constructor, then adds the redirect URL.
        /// </summary>
        public CloudSettings(CloudType cloudType, string appKey, string appSecret,
            string redirectUrl) : this(cloudType, appKey, appSecret)
        {
            RedirectUrl = redirectUrl;
        }
    }

    [System.Serializable]
    public class AmazonSettings : CloudSettings
    {
        /// <summary>
        /// Calls the base without a redirect URL, so RedirectUrl stays null for Amazon settings.
        /// </summary>
        public AmazonSettings( string appKey, string appSecret, string bucket)
            : base(CloudType.Amazon, appKey, appSecret)
        {
            Bucket = bucket;
        }
        public string Bucket { get; private set; }
    }
}
