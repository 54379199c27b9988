/*
 * Opens a sign-in dialog at a URL and keeps the result as a string.
 */
namespace RenleNo.Library.CloudImplementations
{
    public interface ISkyDriveAuthentificator
    {
        string AuthentificationResult { get; set; }

        bool ShowAuthentificationDialog(string url);
    }

}
