/*
 * Sign-in dialog contract for ShareFile: it shows a URL, stores an untyped result and delegates
 * navigation to a helper.
 */
namespace RenleNo.Library.CloudImplementations.CitrixShareFile
{
    public interface ICitrixShareFileAuthenticator
    {
        ICitrixShareFileAuthenticatorHelper AuthHelper { get; set; }
        object AuthentificationResult { get; set; }

        bool ShowAuthentificationDialog(string url);
    }
}
