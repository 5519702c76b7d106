/*
 * Saves worker image bytes with a default "jpg" extension and deletes images by path.
 */
using System.Collections.Generic;

namespace TelviDor.WebApi.Services.Image
{
    public interface IWorkerImageService
    {
        string SaveImage(byte[] imageBytes, string extenstion = "jpg");
        void DeleteImages(IEnumerable<string> imagePathes);
    }
}
