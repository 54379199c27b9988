/*
 * Checks how WebImplementation sorts failures into AppOrCloudInitializationResult values, with
 * requests sent to the address in ServiceUrlVariable. Inside the StandInServer block, two cases
 * are authentication errors: an auth redirect to an API call made without a token, and a refresh
 * with an unknown token. An unknown path is an internal error. After the block, an address with
 * nothing listening gives CouldnotConnectWeb.
 */
using System;
using RenleNo.Utils;
using RenleNo.Utils.Logging;
using RenleNo.Utils.Web;
using Xunit;

namespace CloudClipboard.Tests
{
    public class WebImplementationTests
    {
        [Fact]
        public void FailuresAreToldApartAndRedirectsGoThroughTheServiceUrl()
        {
            var web = new WebImplementation(LogManager.Logger);
            AppOrCloudInitializationResult result;
            using (new StandInServer())
            {
                // The redirect leads to the Drive API, which refuses a request without a token.
                var redirecting = "https://accounts.google.com/o/oauth2/auth?response_type=code&redirect_uri="
                    + Uri.EscapeDataString("https://www.googleapis.com/drive/v2/about");
                Assert.Null(web.GetString(redirecting, out result));
                Assert.Equal(AppOrCloudInitializationResult.AuthenticationException, result);

                Assert.Null(web.GetString("https://accounts.google.com/nothing-here", out result));
                Assert.Equal(AppOrCloudInitializationResult.InternalError, result);

                Assert.Null(web.PostString("https://accounts.google.com/o/oauth2/token", "grant_type=refresh_token&refresh_token=unknown", out result));
                Assert.Equal(AppOrCloudInitializationResult.AuthenticationException, result);
            }

            // Points the service URL at a loopback port that is expected to refuse the connection.
            Environment.SetEnvironmentVariable(WebImplementation.ServiceUrlVariable, "http://127.0.0.1:9");
            try
            {
                Assert.Null(web.Get("https://www.googleapis.com/drive/v2/about", out result));
                Assert.Equal(AppOrCloudInitializationResult.CouldnotConnectWeb, result);
            }
            finally
            {
                // Cleared in finally so that later tests do not send requests to the unreachable
                // address.
                Environment.SetEnvironmentVariable(WebImplementation.ServiceUrlVariable, null);
            }
        }
    }
}
