/*
 * A Box path collection: a total count plus the array of item entries it lists.
 */
namespace RenleNo.Library.CloudImplementations.Box
{
    public class BoxPathCollectionDTO
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "total_count")]
        public int TotalCount { get; set; }

        public BoxItemDTO[] Entries { get; set; }
    }
}
