namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Life stage of an order, in the order an order passes through them (the code compares with
    /// &lt;=). AllReady was put in at 3, which moved the later stages up by one. The other names
    /// the code uses for the same stages are aliases.
    /// </summary>
    public enum OrderStatus
    {
        None = 0,
        Accepted = 1,
        Cooking = 2,
        AllReady = 3,
        OnTheWay = 4,
        Completed = 5,
        Canceled = 6,
        Rejected = 7,
        NotComplete = 8,
        FoodPointInWaitingStatus = 9,

        New = None,
        Created = None,
        Creating = None,
        Open = None,
        Opened = None,
        Active = None,
        Received = None,
        OrderConfirmed = Accepted,
        Billed = Cooking,
        Ready = AllReady,
        ForDelivery = OnTheWay,
        Closed = Completed,
        Finished = Completed,
        Issued = Completed,
        ClosedWithCash = Completed,
        Cancelled = Canceled,
        Abort = Canceled,
        Removed = Canceled,
    }
}
