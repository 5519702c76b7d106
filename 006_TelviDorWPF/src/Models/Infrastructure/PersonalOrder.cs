/*
 * Plain data record for an order summary. None of its properties raise change notifications.
 */
using System;
namespace TelviDor.WPF.Models.Infrastructure
{
    public class PersonalOrder
    {
        public bool IsInitial { get; set; }
        public int Id { get; set; }
        public decimal Total { get; set; }
        public string OrderNumber { get; set; }
        public DateTime Created { get; set; }
    }
}
