namespace RenleNo.Library.CloudImplementations.Box
{
	/// <summary>
	/// Data transfer class for search results.
	/// https://developer.box.com/reference#search
	/// </summary>
	public class BoxSearchResponseDTO : BoxFolderItemsResponseDTO
	{
	}
}
