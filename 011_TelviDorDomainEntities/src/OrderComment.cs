/*
 * Comment on an order with its text, creation time and type; only the OrderId is kept, with no
 * Order navigation.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class OrderComment : BaseEntity
    {
        public string Content { get; set; }

        public DateTime Created { get; set; }

        public OrderCommentType CommentType { get; set; }

        public int OrderId { get; set; }
    }
}
