/*
 * Carries the ResetFrom and ResetTo bounds for an order reset job.
 */
using System;

namespace Telvidor.Application.Contract.Models
{
    public class ResetOrderJobDto
    {
        public DateTime ResetFrom { get; set; }
        public DateTime ResetTo { get; set; }
    }
}
