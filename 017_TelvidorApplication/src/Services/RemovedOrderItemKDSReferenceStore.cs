/*
 * Holds an integer-to-integer map that callers read and replace.
 */
using System.Collections.Generic;

namespace Telvidor.Application.Services
{
    public class RemovedOrderItemKDSReferenceStore
    {
        /// <summary>
        /// Starts empty; the public setter can replace it, even with null.
        /// </summary>
        public Dictionary<int, int> RefDict { get; set; } = new Dictionary<int, int>();
    }
}
