/*
 * WorkerIdDto wraps one worker id set through its constructor; WorkerOrderProgress pairs a worker
 * percent setting with order counts and a progress value held as a double.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO;

public class WorkerIdDto
{
    public WorkerIdDto(int workerId)
    {
        WorkerId = workerId;
    }

    public int WorkerId { get; set; }
}


public class WorkerOrderProgress
{
    public WorkerPercentSetting Setting { get; set; }

    public int MoreThanMaxOrdersCount { get; set; }
    public int TotalOrdersCount { get; set; }
    public double CurrentProgress { get; set; }
}
