/*
 * Describes one menu category with optional parent links by Id or SyncId, and an image carried as
 * raw bytes plus a hash.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class CategoryDto : IDto
    {
        /// <summary>
        /// JsonIgnore keeps this route string out of serialized payloads.
        /// </summary>
        [JsonIgnore]
        public string Url
        {
            get => "category";
        }

        public int Id { get; set; }

        public System.Guid? SyncId { get; set; }

        public string Title { get; set; }

        public bool IsDeleted { get; set; }

        public bool InSale { get; set; }

        public string ImageHash { get; set; }

        public int Priority { get; set; }

        public int ProductsPerRow { get; set; }

        /// <summary>
        /// Both parent references are nullable, so a category can be sent without a parent.
        /// </summary>
        public int? ParentCategoryId { get; set; }

        public System.Guid? ParentCategorySyncId { get; set; }

        public byte[] ImageBytes { get; set; }
    }
}
