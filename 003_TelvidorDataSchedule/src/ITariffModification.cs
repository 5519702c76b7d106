/*
 * Describes a cloneable tariff modification with its own title and price, linked to a tariff by
 * id.
 */
using System;

namespace Telvidor.Data.Schedule
{
    public interface ITariffModification : ICloneable
    {
		int Id { get; set; }
		string Title { get; set; }
		decimal Price { get; set; }
		int TariffId { get; set; }
	}
}
