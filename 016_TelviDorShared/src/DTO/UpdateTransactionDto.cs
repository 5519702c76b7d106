/*
 * Fields for editing a transaction: the date, comment, amount, category item, and an optional
 * worker id.
 */
namespace TelviDor.Shared.DTO;

public class UpdateTransactionDto
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Comment { get; set; }
    public decimal Amount { get; set; }
    public int PaymentTransactionCategoryItemId { get; set; }
    public int? WorkerId { get; set; }
}
