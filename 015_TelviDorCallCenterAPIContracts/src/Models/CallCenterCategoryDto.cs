/*
 * Category payload whose properties map to snake_case JSON keys through Newtonsoft attributes; the
 * photo data travels as photo and photo_name beside a photo_bool flag, with a separate image key
 * for the server-side title.
 */
using Newtonsoft.Json;

namespace TelviDor.CallCenterAPI.Contracts.Models
{
   public class CallCenterCategoryDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// Nullable, so a category can be sent with no parent.
        /// </summary>
        [JsonProperty("parent_id")]
        public int? ParentId { get; set; }
        [JsonProperty("photo_bool")]
        public bool ImageChanged { get; set; }
        [JsonProperty("photo")]
        public string Photo { get; set; }
        [JsonProperty("photo_name")]
        public string PhotoName { get; set; }
        [JsonProperty("is_show")]
        public bool DisplayGlobally { get; set; }
        [JsonProperty("image")]
        public string ServerImageTitle { get; set; }
    }
}
