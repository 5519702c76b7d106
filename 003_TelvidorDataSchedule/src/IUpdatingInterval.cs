/*
 * Describes an interval update carrying the interval id, a cancel flag and a tariff modification.
 */
namespace Telvidor.Data.Schedule
{
	public interface IUpdatingInterval
	{
		int Id { get; set; }
		bool IsCanceled { get; set; }
		ITariffModification TariffModification { get; set; }
	}
}
