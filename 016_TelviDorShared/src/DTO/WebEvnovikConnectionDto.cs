/*
 * A connection state flag with its date.
 */
using System;

namespace TelviDor.Shared.DTO
{
    public class WebEvnovikConnectionDto
    {
        public DateTime Date { get; set; }
        public bool State { get; set; }
    }
}
