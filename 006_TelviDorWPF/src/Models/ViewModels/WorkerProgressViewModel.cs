/*
 * Grades a current value against a target once, in the constructor: at or above the target is
 * Excellent, at least half of it is Good, and anything lower is Bad.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public class WorkerProgressViewModel
    {
        public WorkerProgressViewModel(double goodGrade,
           double currentValue)
        {
            GoodGrade = goodGrade;
            CurrentValue = currentValue;
            if (CurrentValue >= GoodGrade)
            {
                Grade = ProgressGrade.Excellent;
            }
            else
            {
                // For a target of 10, a value of 10 gives Excellent, 5 gives Good and 4.9 gives
                // Bad. With a target of 0, any non-negative value is Excellent.
                if (GoodGrade / 2 <= CurrentValue)
                {
                    Grade = ProgressGrade.Good;
                }
                else
                {
                    Grade = ProgressGrade.Bad;
                }
            }
        }

        public double GoodGrade { get; }
        public double CurrentValue { get; }
        public ProgressGrade Grade { get; }
    }
}
