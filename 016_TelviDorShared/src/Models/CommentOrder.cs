/*
 * Holds an id and a comment string, nothing more.
 */
namespace TelviDor.Shared.Models;

public class CommentOrder
{
    public int Id { get; set; }
    public string Comment { get; set; }
}
