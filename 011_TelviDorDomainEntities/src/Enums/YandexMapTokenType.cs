/*
 * Kinds of map token, numbered Suggest 0 and Geocode 1.
 */
namespace TelviDor.Domain.Entities
{
    public enum YandexMapTokenType
    {
        Suggest = 0,
        Geocode = 1,
    }
}
