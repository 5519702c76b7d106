/*
 * Wraps a list of MxikDto title and value string pairs in a single object.
 */
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class MxikContainerDto
    {
        public IEnumerable<MxikDto> MxikList { get; set; }
    }
    
    public class MxikDto
    {
        public string Title { get; set; }
        public string Value { get; set; }
    }
}
