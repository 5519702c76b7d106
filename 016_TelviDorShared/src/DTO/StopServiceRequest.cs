/*
 * One option for stopping a service: whether to set the time limit to now.
 */
namespace TelviDor.Shared.DTO;

public class StopServiceRequest
{
    public bool SetTimeLimitToCurrentTime { get; set; }
}
