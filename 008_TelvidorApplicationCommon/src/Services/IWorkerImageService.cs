/*
 * Marker interface that adds nothing to IImageService, giving worker images their own type.
 */
namespace Telvidor.Application.Common.Services
{
    public interface IWorkerImageService : IImageService
    {
    }
}
