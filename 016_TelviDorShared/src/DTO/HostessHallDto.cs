/*
 * Halls for hostess use, each with its priority, its tables and its layouts.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class HostessHallDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public int Priority { get; set; }
    public List<HostessTableDto> Tables { get; set; }
    public List<HostessHallLayoutDto> Layouts { get; set; }
}

public class HostessTableDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public int Priority { get; set; }
}
