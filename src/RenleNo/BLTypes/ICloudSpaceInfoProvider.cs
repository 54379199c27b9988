/*
 * Lets a type expose read-only cloud space information through one property.
 */
namespace RenleNo.BLTypes
{
    public interface ICloudSpaceInfoProvider
    {
        CloudSpaceInfo CloudSpaceInfo { get; }
    }
}
