/*
 * Generic pair of an int id and a count of any type; ToString gives, for example, "7-3" for Id 7
 * and Count 3.
 */
namespace TelviDor.Shared.Models
{
    public class IdAndCount<TCount>
    {
        public int Id { get; set; }
        public TCount Count { get; set; }

        public override string ToString() => $"{Id}-{Count}";
    }
}
