namespace TelviDor.Shared.DTO;
    
/// <summary>
/// Worker report query narrowed to one worker.
/// </summary>
public class WorkerReportQueryPerWorker : WorkerReportQuery
{
    public int WorkerId { get; set; }
}
