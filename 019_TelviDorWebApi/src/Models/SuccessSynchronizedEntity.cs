/*
 * Pairs a local Id with the ArticulId of a successfully synchronized entity.
 */
namespace TelviDor.WebApi.Models
{
    public class SuccessSynchronizedEntity
    {
        public SuccessSynchronizedEntity(int id, int articulId)
        {
            Id = id;
            ArticulId = articulId;
        }

        public int Id { get; set; }

        public int ArticulId { get; set; }
    }
}
