namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Rows are only flagged as deleted; the context filters them out of every query.
    /// </summary>
    public interface ISoftDelete
    {
        bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Marks entities that may be removed from the store as rows of their own.
    /// </summary>
    public interface IStoreRemove
    {
    }
}
