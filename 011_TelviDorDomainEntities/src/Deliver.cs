/*
 * Named delivery option with a price.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class Deliver : BaseEntity
    {
        public string Title { get; set; }
        public decimal Price { get; set; }

        /// <summary>
        /// Returns a new Deliver with the same Id, Title and Price; changing the copy leaves this
        /// instance as it was.
        /// </summary>
        public Deliver Clone()
        {
            return new Deliver
            {
                Id = Id,
                Price = Price,
                Title = Title
            };
        }
    }
}
