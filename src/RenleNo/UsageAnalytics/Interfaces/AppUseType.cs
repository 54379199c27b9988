/*
 * The license state reported to analytics: trial, licensed, or expired.
 */
namespace RenleNo.UsageAnalytics.Interfaces
{
    public enum AppUseType
    {
        Trial,
        Licensed,
        Expired
    }
}
