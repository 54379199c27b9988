/*
 * A shared status code returned through out parameters by the Cloud and Web calls, with Ok as
 * zero.
 */
namespace RenleNo.Utils
{
    public enum AppOrCloudInitializationResult
    {
        Ok,
        TokenIsCorrupted,
        CouldnotConnectWeb,
        CouldnotStartWebBrowser,
        AuthenticationException,
        InternalError,
        CancelRequested,
        CouldNotStartHttpListening,
        IOError
    }
}
