/*
 * The possible outcomes of a license purchase attempt, from success to cancellation.
 */
namespace RenleNo.BLTypes
{
    public enum BuyResult
    {
        Ok,
        DriveIsNotSupported,
        CouldnotConnectWeb,
        CouldnotStartWebBrowser,
        LicenseHasNotBeenBought,
        CancelRequested,
    }
}
