namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Who a comment on an order is meant for.
    /// </summary>
    public enum OrderCommentType
    {
        Kitchen = 0,
        Admin = 1,
        CourierComment = 2,
        FromOnline = 3,
        Повару = Kitchen,
    }
}
