/*
 * Service fields used for create and update; ServiceRequestDto adds a rate schedule to them.
 */
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Shared.DTO;

public class ServiceDto
{
    public int Id { get; set; }
    /// <summary>
    /// Data-annotation validation rejects a null, empty or whitespace-only Title; no other field
    /// here has validation.
    /// </summary>
    [Required] public string Title { get; set; }

    public string Icps { get; set; }

    public string BarCode { get; set; }

    public string PackageCode { get; set; }

    public bool IsActive { get; set; }
    public bool UseServicePercentage { get; set; }
}

public class ServiceRequestDto : ServiceDto
{
    public RateScheduleDto RateSchedule { get; set; }
}
