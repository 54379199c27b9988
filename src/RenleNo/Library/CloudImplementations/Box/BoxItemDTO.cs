/*
 * A Box item reference that has only the shared mini-object fields; it is used for path collection
 * entries.
 */
namespace RenleNo.Library.CloudImplementations.Box
{
    public class BoxItemDTO : BoxMiniObjectDTO
    {
    }
}
