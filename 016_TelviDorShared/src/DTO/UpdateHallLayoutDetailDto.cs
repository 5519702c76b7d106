/*
 * Updates a hall layout's size and elements, and lists the ids of elements to delete and of
 * terminals to exclude.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class UpdateHallLayoutDetailDto
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public IEnumerable<UpdateHallLayoutElementDto> Elements { get; set; }
        public IEnumerable<int> DeletedElementsId { get; set; }
        public IEnumerable<int> ExcludedTerminalIds { get; set; }
    }
}
