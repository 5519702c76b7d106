/*
 * JSON form of a product category sent to a server, with parent id, photo data and a display flag.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;
public class CategoryForServer
{
    [JsonProperty("id")]
    public int Id { get; set; }
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("parent_id")]
    public int? ParentId { get; set; }

    /// <summary>
    /// Serialized as "photo_bool" and read here as ImageChanged.
    /// </summary>
    [JsonProperty("photo_bool")]
    public bool ImageChanged { get; set; }

    [JsonProperty("photo")]
    public string Photo { get; set; }

    [JsonProperty("photo_name")]
    public string PhotoName { get; set; }

    [JsonProperty("is_show")]
    public bool DisplayGlobally { get; set; }

    /// <summary>
    /// The JSON "image" field maps to ServerImageTitle, separate from "photo".
    /// </summary>
    [JsonProperty("image")]
    public string ServerImageTitle { get; set; }
}
