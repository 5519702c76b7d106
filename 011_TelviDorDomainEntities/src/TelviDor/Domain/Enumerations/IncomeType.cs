/*
 * Two kinds of income record: plain income (0) or movement (1).
 */
namespace TelviDor.Domain.Enumerations
{
	public enum IncomeType
	{
		Income = 0,
		Movement = 1
    }
}
