/*
 * Carries the outcome of a token request, holding the token when one was built together with an
 * AppOrCloudInitializationResult. OAuth uses the one-argument constructor for successes, which
 * sets Ok. It uses the two-argument form with a null token on every failure path.
 */
using RenleNo.Utils;

namespace RenleNo.Library
{
    public class TokenWrapper
    {
        private readonly TokenBase _token;
        private readonly AppOrCloudInitializationResult _appOrCloudInitializationResult;

        public TokenWrapper(TokenBase token)
        {
            _token = token;
            _appOrCloudInitializationResult = AppOrCloudInitializationResult.Ok;
        }

        public TokenWrapper(TokenBase token, AppOrCloudInitializationResult appOrCloudInitializationResult)
        {
            _token = token;
            _appOrCloudInitializationResult = appOrCloudInitializationResult;
        }

        public TokenBase Token
        {
            get
            {
                return _token;
            }
        }

        public AppOrCloudInitializationResult AppOrCloudInitializationResult
        {
            get
            {
                return _appOrCloudInitializationResult;
            }
        }
    }
}
