/*
 * Describes a service with a title, codes, and deletion and active flags. Unlike the Url of
 * ProductDto, its Url "service" has no JsonIgnore, so serializers write it.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ServiceDto : IDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Icps { get; set; }

        public string PackageCode { get; set; }

        public string Barcode { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsActive { get; set; }

        public string Url
        {
            get
            {
                return "service";
            }
        }
    }
}
