namespace TelviDor.Domain.Entities.Common
{
    /// <summary>
    /// Carries the article number the server assigns; 0 until the server returns one.
    /// </summary>
    public interface IArticul
    {
        int ArticulId { get; set; }
    }
}
