/*
 * Two-value choice of calculator style, with or without a comma.
 */
namespace TelviDor.WPF.Models
{
    public enum CalcStyleType
    {
        WithComma,
        WithoutComma
    }
}
