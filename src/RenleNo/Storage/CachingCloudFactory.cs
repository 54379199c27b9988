/*
 * Hands out a cloud connection, building it from a token once and reusing it until ClearCloudCache
 * drops it. If building fails, it discards the token, asks the TokenManager for a new one and
 * tries exactly once more. Each result comes back in a CloudWrapper holding either the cloud or
 * the initialization result that explains the failure.
 */
using RenleNo.Library;
using RenleNo.BLTypes;
using RenleNo.Utils;

namespace RenleNo.Storage
{
    public class CachingCloudFactory
    {
        private readonly ILog _logger;

        private readonly TokenManager tokenManager;
        private readonly CloudFactory cloudFactory;
        private Cloud cloud;

        public CloudType CloudType { get { return cloudFactory.CloudType; } }

        public CachingCloudFactory(TokenManager tokenManager, CloudFactory cloudFactory, ILog logger)
        {
            this.tokenManager = tokenManager;
            this.cloudFactory = cloudFactory;
            _logger = logger;
        }

        /// <summary>
        /// callingFormPosition is only passed on to TokenManager.GetToken.
        /// </summary>
        public CloudWrapper GetCloud(FormPosition callingFormPosition = null)
        {
            // Once cached, the token manager is not consulted; each call wraps the same cloud
            // instance in a new wrapper.
            if (cloud != null)
            {
                return new CloudWrapper(cloud);
            }

            _logger.Log($"CachingCloudFactory.GetCloud: no cached cloud, getting token...");

            //have to get token
            var tokenWrapper = tokenManager.GetToken(callingFormPosition);

            _logger.Log($"CachingCloudFactory.GetCloud: { (tokenWrapper.TokenStream != null ? "got token" : $"could not get token: {tokenWrapper.AppOrCloudInitializationResult}" ) }");

            // Without a token nothing is cached, so the next call asks for a token again.
            if (tokenWrapper.TokenStream == null)
            {
                return new CloudWrapper(null, tokenWrapper.AppOrCloudInitializationResult);
            }

            _logger.Log($"CachingCloudFactory.GetCloud: calling cloudFactory.Create...");

            //have to create cloud
            var cloudWrapper = cloudFactory.Create(tokenWrapper.TokenStream, tokenManager);

            if (cloudWrapper.Cloud != null)
            {
                _logger.Log($"CachingCloudFactory.GetCloud: created cloud");

                cloud = cloudWrapper.Cloud;
            }
            else
            {
                _logger.Log($"CachingCloudFactory.GetCloud: could not create cloud: {cloudWrapper.AppOrCloudInitializationResult}, deleting token and trying again...");

                //trying again
                if (tokenWrapper.TokenStream != null)
                {
                    // The stream from the failed attempt is released before its token is deleted
                    // and a new one is requested.
                    tokenWrapper.TokenStream.Dispose();
                }

                tokenManager.DeleteToken();
                
                _logger.Log("CachingCloudFactory.GetCloud: getting token...");

                tokenWrapper = tokenManager.GetToken(callingFormPosition);

                _logger.Log($"CachingCloudFactory.GetCloud: { (tokenWrapper.TokenStream != null ? "got token" : $"could not get token: {tokenWrapper.AppOrCloudInitializationResult}") }");

                if (tokenWrapper.TokenStream == null)
                {
                    return new CloudWrapper(null, tokenWrapper.AppOrCloudInitializationResult);
                }

                _logger.Log($"CachingCloudFactory.GetCloud: calling cloudFactory.Create...");

                cloudWrapper = cloudFactory.Create(tokenWrapper.TokenStream, tokenManager);

                if (cloudWrapper.Cloud != null)
                    _logger.Log($"CachingCloudFactory.GetCloud: created cloud");
                else
                    _logger.Log($"CachingCloudFactory.GetCloud: could not create cloud: {cloudWrapper.AppOrCloudInitializationResult}");

                // Assigned even when null, so a failed second attempt leaves the cache empty and
                // the next call repeats the whole sequence.
                cloud = cloudWrapper.Cloud;
            }

            // Returns the factory's own wrapper, so a failed second attempt still carries its
            // initialization result to the caller.
            return cloudWrapper;
        }

        internal void ClearCloudCache()
        {
            // Forces the next GetCloud call to get a token and create the cloud again.
            cloud = null;
        }
    }
}
