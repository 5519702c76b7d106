/*
 * Calculator input settings: title, starting value, whether the entered value is added, subtracted
 * or set as the count, and display and integer-only options.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public enum CalcCountOperation
    {
        Plus,
        Minus,
        Equal
    }

    public interface ICalcParam
    {
        string Title { get; set; }
        decimal InputValue { get; set; }
        CalcCountOperation CalcCountOperation { get; set; }
        CalcStyleType CalcStyleType { get; set; }
        bool ShowMinusPlusButton { get; set; }
        bool OnlyIntegerValueAllowed { get; set; }
    }
}
