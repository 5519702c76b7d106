/*
 * Two order-numbering choices, Sequential (0) and Random (1), each with a Russian display label.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Domain.Enumerations
{
    public enum OrderNumberMode
    {
        [Display(Name = "Последовательно")]
        Sequential = 0,

        [Display(Name = "Случайно")]
        Random = 1
    }
}
