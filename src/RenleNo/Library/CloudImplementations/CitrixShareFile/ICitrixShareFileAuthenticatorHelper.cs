/*
 * Inspects a navigation URI during ShareFile sign-in and returns a bool.
 */
namespace RenleNo.Library.CloudImplementations.CitrixShareFile
{
    using System;

    public interface ICitrixShareFileAuthenticatorHelper
    {
        bool HandleAuthNavigation(Uri navigationUri);
    }
}
