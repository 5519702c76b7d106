/*
 * Font styles for Xamarin text, numbered None 0, Bold 1, Italic 2.
 */
namespace TelviDor.Domain.Entities
{
    public enum FontAttributesForXamarin
    {
        None = 0,
        Bold = 1,
        Italic = 2,
    }
}
