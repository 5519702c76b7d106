/*
 * Url joins Uri and Id with a slash. For example, Uri "product" and Id 5 give "product/5", and a
 * null Uri gives "/5". ObjectId plays no part in the Url.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class RemovedEntityDto : IDto
    {
        public int Id { get; set; }
        public string Uri { get; set; }
        public int ObjectId { get; set; }

        public string Url { get { return $"{Uri}/{Id}"; } }
    }
}
