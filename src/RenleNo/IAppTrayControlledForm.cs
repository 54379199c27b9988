/*
 * Contract for forms that the tray icon can query for closability and then close.
 */
namespace RenleNo
{
    public interface IAppTrayControlledForm
    {
        bool OkToCloseFromTrayIcon { get; }
        bool CloseFromTray();
    }
}
