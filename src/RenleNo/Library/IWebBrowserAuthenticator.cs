/*
 * Runs browser authorization at a URL, using a catcher to recognize the response.
 */
namespace RenleNo.Library
{
    using System.Drawing;

    public interface IWebBrowserAuthenticator
    {
        string Authorize(string url, IWebBrowserAuthenticatorResponseCatcher responseCatcher, Size initialBrowserWindowSize);
    }
}
