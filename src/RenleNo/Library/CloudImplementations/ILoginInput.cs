/*
 * Prompts for login details and returns them as LocalDriveSettings.
 */
namespace RenleNo.Library.CloudImplementations
{
    public interface ILoginInput
    {
        LocalDriveSettings ShowLoginInput();
    }
}
