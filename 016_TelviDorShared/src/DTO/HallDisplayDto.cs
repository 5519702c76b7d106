/*
 * Describes a hall and its tables for display; each TableDisplayDto points back to its hall
 * through HallId and has its own Priority.
 */
namespace TelviDor.Shared.DTO;

public class HallDisplayDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Percent { get;  set; }
    public IEnumerable<TableDisplayDto> Tables { get; set; }
}

public class TableDisplayDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public int Priority { get; set; }
    public int HallId { get; set; }
}
