/*
 * Declares an empty class, so its instances carry no data.
 */
namespace RenleNo.Library.SkyDriveApi.Objects
{
    public class FolderData
    {
    }
}
