using System.Collections.Generic;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Stores and deletes kiosk images.
    /// </summary>
    public interface IKioskMediaService
    {
        (string ImagePath, string ImageUrl) SaveImage(byte[] imagesByte, string extension);

        /// <summary>
        /// Takes the file paths that SaveImage returned.
        /// </summary>
        void DeleteImages(IEnumerable<string> imagePathes);
    }
}
