/*
 * Tests a response URL for authorization and exposes the resulting response code.
 */
namespace RenleNo.Library
{
    public interface IWebBrowserAuthenticatorResponseCatcher
    {
        bool CheckAuthorized(string responseUrl);
        string ResponseCode { get; }
    }
}
