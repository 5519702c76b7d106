/*
 * Yandex order details: pickup code, discriminator, eats id and three nullable timestamps, so each
 * event time can be absent independently.
 */
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class ExternalYandexDetailDto
{
    public string PickupCode { get; set; }
    public YandexDiscriminator Discriminator { get; set; }
    public DateTime? CourierArrivementDate { get; set; }
    public DateTime? DeliveryDate { get; set; }
    public DateTime? ClientArrivementDate { get; set; }
    public string EatsId { get; set; }
}
