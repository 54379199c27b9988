/*
 * Pairs a token stream with the result code of the operation that produced it. This lets a call
 * return either readable token data or a failure status. The one-argument constructor marks the
 * result Ok.
 */
using System.IO;
using RenleNo.Utils;

namespace RenleNo.Library
{
    public class TokenAsStreamWrapper
    {
        private readonly Stream _tokenStream;
        private readonly AppOrCloudInitializationResult _appOrCloudInitializationResult;

        public TokenAsStreamWrapper(Stream tokenStream)
        {
            _tokenStream = tokenStream;
            _appOrCloudInitializationResult = AppOrCloudInitializationResult.Ok;
        }

        /// <summary>
        /// Neither constructor checks the stream, so a null stream is stored as given.
        /// </summary>
        public TokenAsStreamWrapper(Stream tokenStream, AppOrCloudInitializationResult appOrCloudInitializationResult)
        {
            _tokenStream = tokenStream;
            _appOrCloudInitializationResult = appOrCloudInitializationResult;
        }

        public Stream TokenStream
        {
            get
            {
                return _tokenStream;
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
