using RenleNo.Utils;

namespace RenleNo.Library
{
    /// <summary>
    /// What a browser sign-in returned: no response means the user cancelled it.
    /// </summary>
    public class AuthorizationResult
    {
        public AuthorizationResult(string response)
        {
            Response = response;
            AppOrCloudInitializationResult = string.IsNullOrEmpty(response)
                ? AppOrCloudInitializationResult.CancelRequested
                : AppOrCloudInitializationResult.Ok;
        }

        public string Response { get; private set; }
        public AppOrCloudInitializationResult AppOrCloudInitializationResult { get; private set; }
    }
}
