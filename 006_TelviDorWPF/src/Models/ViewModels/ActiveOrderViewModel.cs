/*
 * Groups a table title and creation time with the order's item view models for display.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.WPF.Models.ViewModels
{
    public class ActiveOrderViewModel
    {
        public string TableTitle { get; set; }

        public DateTime Created { get; set; }

        public IEnumerable<OrderItemViewModel> OrderItems { get; set; }
    }
}
