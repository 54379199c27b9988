using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RenleNo.Utils;

namespace RenleNo.Library.CloudImplementations.Box
{
	/// <summary>
	/// Data transfer object for logged in user. 
	/// Used on <see cref="BoxCloud.GetCloudSpaceInfo"/> method.
	/// https://developer.box.com/reference#get-information-about-the-current-user
	/// </summary>
	public class BoxUserDTO
	{
		/// <summary>
		/// Total and Used map from Box's space fields. Id, Name and Login bind by member name,
		/// which Newtonsoft matches case-insensitively.
		/// </summary>
		[JsonProperty(PropertyName = "space_amount")]
		public Int64 Total;
		[JsonProperty(PropertyName = "space_used")]
		public Int64 Used;
		public String Id;
		public String Name;
		public String Login;
	}
}
