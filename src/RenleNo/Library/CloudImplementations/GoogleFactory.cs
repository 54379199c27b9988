/*
 * Handles Google Drive sign-in and tokens for the cloud layer. GetToken runs the OAuth flow in a
 * browser window and returns the token as a stream. Create parses such a stream back into a
 * GoogleToken and builds a GoogleCloud, handing it RefreshToken as a callback. RefreshToken renews
 * the token under a lock, falls back to a fresh interactive sign-in when the refresh is rejected,
 * and saves any token it gets through the TokenManager.
 */
namespace RenleNo.Library.CloudImplementations
{
  using System.IO;
  using BLTypes;
  using Client;
  using GoogleDrive;
  using Storage;
  using RenleNo.UsageAnalytics;
  using RenleNo.Utils;
  using RenleNo.Utils.Web;

  public class GoogleFactory : CloudFactory
  {
    #region fields

    private const string AUTH_URL = "https://accounts.google.com/o/oauth2/auth";
    private const string SCOPE = "https://www.googleapis.com/auth/drive";
    private const string TOKEN_URL = "https://accounts.google.com/o/oauth2/token";

    private ILog _logger;

    private IWebBrowserAuthenticator _webBrowserAuthenticator;
    private bool _tokenAlreadyRefreshed;
    private TokenWrapper _refreshedTokenWrapper;
    private readonly object _refreshTokenLocker = new object();

    private readonly Web web;
    private readonly OAuth oAuth;

    #endregion

    #region CloudFactory members

    public CloudType CloudType
    {
      get { return CloudType.GoogleDrive; }
    }

    public GoogleFactory(Web web, OAuth oAuth, IWebBrowserAuthenticator webBrowserAuthenticator, ILog logger)
    {
      _webBrowserAuthenticator = webBrowserAuthenticator;

      this.web = web;
      this.oAuth = oAuth;
      _logger = logger;
    }

    public TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null)
    {
      // Each sign-in attempt uses a new GUID as its OAuth state value.
      var state = System.Guid.NewGuid().ToString();

      var url = oAuth
        .Authorize(AUTH_URL, tokenManager.TokenSettings.CallbackUrl, state, SCOPE);

      // Shows the authorization URL in a 700 by 533 window and returns the raw reply, which
      // AuthorizationResult then classifies.
      var response = _webBrowserAuthenticator
        .Authorize(url, new GoogleDrive.GoogleDriveAuthResponseCatcher(), new System.Drawing.Size(700, 533));

      var authResult = new AuthorizationResult(response);
      // A cancelled sign-in and any other non-Ok result both return no token stream, and each
      // carries its own result.
      if (authResult.AppOrCloudInitializationResult == AppOrCloudInitializationResult.CancelRequested)
      {
        return new TokenAsStreamWrapper(null, authResult.AppOrCloudInitializationResult);
      }

      if ((authResult.AppOrCloudInitializationResult) != AppOrCloudInitializationResult.Ok)
      {
        return new TokenAsStreamWrapper(null, authResult.AppOrCloudInitializationResult);
      }

      // Exchanges the authorization reply at the token endpoint, passing the same callback URL as
      // the authorize step.
      var tokenWrapper = oAuth.GetToken<GoogleToken>(
        TOKEN_URL, tokenManager.TokenSettings.CallbackUrl, authResult.Response);

      if (tokenWrapper.Token == null)
      {
        return new TokenAsStreamWrapper(null, tokenWrapper.AppOrCloudInitializationResult);
      }

      return new TokenAsStreamWrapper(tokenWrapper.Token.ToStream());
    }

    protected GoogleToken DeserializeToken(Stream tokenStream)
    {
      _logger.Log("GoogleFactory.DeserializeToken: started...");

      // Reading starts at the beginning whatever the stream's position. The StreamReader disposes
      // the stream when the using block ends, so the caller cannot reuse it.
      tokenStream.Position = 0;
      using (StreamReader reader = new StreamReader(tokenStream))
      {
        var tokenText = reader.ReadToEnd();
        GoogleToken token;
        try
        {
          // With MissingMemberHandling.Error, any JSON member that GoogleToken does not declare
          // fails the whole parse. The catch below then returns null.
          token = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleToken>(
            tokenText,
            new Newtonsoft.Json.JsonSerializerSettings()
            {
              MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Error
            });
        }
        catch (System.Exception ex)
        {
          _logger.Log(string.Format(
            "GoogleFactory.DeserializeToken: error deserializing token: {0} {1}",
            ex.GetType().Name, ex.Message));
          // Create reports this null as TokenIsCorrupted, and RefreshToken wraps it the same way.
          return null;
        }
        return token;
      }
    }

    public CloudWrapper Create(Stream tokenStream, TokenManager tokenManager)
    {
      var token = DeserializeToken(tokenStream);
      if (token == null)
      {
        return new CloudWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);
      }

      // RefreshToken is passed as a method group, so the cloud can call back into this factory to
      // renew its token.
      return new CloudWrapper(
          new GoogleCloud(
            web,
            new GoogleCloudResponseParser(),
            token,
            tokenManager,
            _logger,
            RefreshToken));
    }

    public TokenWrapper RefreshToken(TokenBase token, TokenManager tokenManager, FormPosition callingFormPosition = null)
    {
      _tokenAlreadyRefreshed = false;
      lock (_refreshTokenLocker)
      {
        if (_tokenAlreadyRefreshed)
        {
          return _refreshedTokenWrapper;
        }

        _logger.Log(string.Format(
          "GoogleFactory.RefreshToken: started for token {0}...",
          token != null ? "(present)" : "n/a"));

        var tokenWrapper = _refreshedTokenWrapper = oAuth
          .RefreshToken<GoogleToken>(TOKEN_URL, token.RefreshToken);

        _logger.Log(string.Format(
              "GoogleFactory.RefreshToken: {0}",
              tokenWrapper.Token != null ? "got token" : "could not get token: " + tokenWrapper.AppOrCloudInitializationResult));

        if (tokenWrapper.Token == null)
        {
          // Only an authentication failure or a corrupted token leads to a new interactive
          // sign-in. For example, AuthenticationException shows the browser window again, while
          // any other failure goes straight back to the caller.
          if (tokenWrapper.AppOrCloudInitializationResult == AppOrCloudInitializationResult.AuthenticationException ||
              tokenWrapper.AppOrCloudInitializationResult == AppOrCloudInitializationResult.TokenIsCorrupted)
          {
            var result = GetToken(tokenManager, callingFormPosition);
            if (result.TokenStream != null)
            {
              // GetToken returns a stream, so it is parsed here, and a stream that fails to parse
              // counts as TokenIsCorrupted.
              var googleToken = DeserializeToken(result.TokenStream);
              tokenWrapper = googleToken != null ? new TokenWrapper(googleToken) : new TokenWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);

              if (googleToken != null)
              {
                // The sign-in goes to usage analytics only when the new token parsed.
                UsageAnalytics.Instance.App_CloudSignIn(CloudType.GoogleDrive);
              }
            }
            else
            {
              tokenWrapper = new TokenWrapper(null, result.AppOrCloudInitializationResult);
            }
          }
        }

        if (tokenWrapper.Token != null)
        {
          // If the new token lacks a refresh token, the old one is copied in so the saved token
          // can be refreshed again later.
          if (string.IsNullOrEmpty(tokenWrapper.Token.RefreshToken))
          {
            tokenWrapper.Token.RefreshToken = token.RefreshToken;
          }

          // Every token obtained, by refresh or by sign-in, is saved before it is returned.
          tokenManager.SaveToken(tokenWrapper.Token.ToStream());
        }

        _tokenAlreadyRefreshed = true;
        return tokenWrapper;
      }
    }

    #endregion
  }
}
