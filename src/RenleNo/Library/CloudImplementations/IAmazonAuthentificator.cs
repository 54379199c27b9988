/*
 * Shows an Amazon sign-in dialog with an optional caller position and keeps the resulting
 * AmazonSettings.
 */
namespace RenleNo.Library.CloudImplementations
{
    public interface IAmazonAuthentificator
    {
        AmazonSettings AuthentificationResult { get; set; }
        bool ShowAuthentificationDialog(FormPosition callerPosition = null);
    }
}
