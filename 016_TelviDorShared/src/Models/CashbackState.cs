/*
 * Holds one flag telling whether cashback can be used.
 */
namespace TelviDor.Shared.Models;

public class CashbackState
{
    public bool CanUseCashback { get; set; }
}
