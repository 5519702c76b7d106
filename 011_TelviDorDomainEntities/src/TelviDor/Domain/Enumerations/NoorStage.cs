namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Stage of a Noor delivery.
    /// </summary>
    public enum NoorStage
    {
        Created = 0,
        Fixed = 1,
        Canceled = 2,
        CanceledByOwner = 3,
        DidNotSucceed = 4,
        OrderDeletedOnSite = 5,
        FullCanceled = 6,
    }
}
