/*
 * Saves image bytes under an extension, returning the name and path, and deletes images by path.
 */
namespace Telvidor.Application.Contract.Services
{
    public interface ICustomerScreenMediaService
    {
        (string fileName, string path) SaveImage(byte[] imagesByte, string extension);
        void DeleteImage(string imagePath);
    }
}
