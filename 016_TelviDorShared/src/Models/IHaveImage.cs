/*
 * Read-only view of an image string and a flag saying whether one exists.
 */
namespace TelviDor.Shared.Models;

public interface IHaveImage
{
    string Image { get; }
    bool HasImage { get; }
}
