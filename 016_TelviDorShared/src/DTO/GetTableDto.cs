/*
 * Table id, owning hall id and title, all set by the constructor.
 */
namespace TelviDor.Shared.DTO;

public class GetTableDto
{
    public GetTableDto(int id, int hallId, string title)
    {
        Id = id;
        HallId = hallId;
        Title = title;
    }
    public int Id { get; set; }
    public int HallId { get; set; }
    public string Title { get; set; }
}
