/*
 * Marker interface that adds nothing to IImageService, giving hall layout images their own type.
 */
namespace Telvidor.Application.Common.Services
{
    public interface IHallLayoutImageService : IImageService
    {
    }
}
