/*
 * Saves product photos from DTOs, saves raw image bytes, and deletes images by path.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using System.Collections.Generic;

namespace TelviDor.WebApi.Services
{
    public interface IImageService
    {
        IEnumerable<ProductPhoto> SaveImages(IEnumerable<ProductPhotoDto> products);
        /// <summary>
        /// Returns a string for the saved image, with "jpg" as the default extension.
        /// </summary>
        string SaveImage(byte[] imageBytes, string extenstion = "jpg");
        void DeleteImages(IEnumerable<string> imagePathes);
    }
}
