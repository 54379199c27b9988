/*
 * The parent reference of a Box entry, with only the shared mini-object fields.
 */
namespace RenleNo.Library.CloudImplementations.Box
{
    public class BoxParentDTO : BoxMiniObjectDTO
    {
    }
}
