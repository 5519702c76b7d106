/*
 * Kinds of scheme element; Table items get no delete or color menu entries.
 */
namespace Evnovik.HallScheme
{
    public enum ElementType
    {
        Table,
        Rectangle,
        Circe,
        Text,
        Image
    }
}
