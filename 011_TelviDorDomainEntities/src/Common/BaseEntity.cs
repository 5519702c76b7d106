namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Root of every stored entity: the integer key.
    /// </summary>
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }
}
