using System;

namespace RenleNo.Library.CloudImplementations.Box
{
	/// <summary>
	/// Data transfer class for items within specific folder.
	/// https://developer.box.com/reference#get-folders-folder_id-items
	/// </summary>
	public class BoxFolderItemsResponseDTO
	{
		/// <summary>
		/// the total number of items in the folder.
		/// Note: In a result set with more than 10,000 items total_count might not be exact number
		/// but an estimate. It cannot be used to e.g. calculate amout of pages to step through
		/// one page at a time.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("total_count")]
		public Int32 TotalCount { get; set; }

		/// <summary>
		/// the items in the given folder
		/// </summary>
		public BoxFileSystemEntryDTO[] Entries { get; set; }
	}	
}
