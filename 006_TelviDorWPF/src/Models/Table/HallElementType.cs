/*
 * Kinds of elements placed on a hall layout, tables included.
 */
namespace TelviDor.WPF.Models.Table
{
    public enum HallElementType
    {
        Table,
        Rectangle,
        Circe,
        Image,
        Text
    }
}
