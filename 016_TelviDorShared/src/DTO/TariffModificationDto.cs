/*
 * Named price variant of a tariff, linked to that tariff through TariffId; the parameterless
 * constructor leaves every property at its default.
 */
namespace TelviDor.Shared.DTO;

public class TariffModificationDto
{
    public TariffModificationDto()
    {
    }

    public TariffModificationDto(int id, string title, decimal price, int tariffId)
    {
        Id = id;
        Title = title;
        Price = price;
        TariffId = tariffId;
    }
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Price { get; set; }
    public int TariffId { get; set; }
}
