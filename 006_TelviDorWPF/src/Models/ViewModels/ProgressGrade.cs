/*
 * Three grades with explicit values 0, 1 and 2, ordered from Bad up to Excellent.
 */
namespace TelviDor.WPF.Models.ViewModels
{
    public enum ProgressGrade
    {
        Bad = 0,
        Good = 1,
        Excellent = 2
    }
}
