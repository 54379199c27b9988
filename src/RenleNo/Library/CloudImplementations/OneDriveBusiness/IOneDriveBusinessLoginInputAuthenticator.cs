/*
 * Extends the login prompt with a cancel flag, input clearing and an invalid-credentials message.
 */
namespace RenleNo.Library.CloudImplementations.OneDriveBusiness
{
    public interface IOneDriveBusinessLoginInputAuthenticator : ILoginInput
    {
        bool WasCanceled { get; set; }

        void ClearInputs();
        void ShowInvalidUsernameOrPassword();
    }

}
