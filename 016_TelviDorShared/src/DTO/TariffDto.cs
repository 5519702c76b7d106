/*
 * Tariff with its price and its modifications; UpdateTariffDto adds the ids of modifications to
 * remove.
 */
namespace TelviDor.Shared.DTO;

public class TariffDto
{
    public TariffDto()
    {
    }

    public TariffDto(int id, string title, decimal price, IEnumerable<TariffModificationDto> tariffModificationDtos)
    {
        Id = id;
        Title = title;
        Price = price;
        TariffModifications = tariffModificationDtos;
    }
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Price { get; set; }
    public IEnumerable<TariffModificationDto> TariffModifications { get; set; }
    /// <summary>
    /// Enumerates the sequence again on every read; a null list gives 0, and a list of three
    /// modifications gives 3.
    /// </summary>
    public int ModificationsCount => TariffModifications?.Count() ?? 0;
}

public class UpdateTariffDto : TariffDto
{
    public IEnumerable<int> RemovedTariffModificationsIdList { get; set; }
}
