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

        /// <summary>
        /// The web path of fileName in the sub-folder (null = kiosk root), or null when it is not
        /// stored yet.
        /// </summary>
        string FindFile(string fileName, string folder);

        /// <summary>
        /// Stores the bytes as fileName in the sub-folder and returns its web path.
        /// </summary>
        string SaveFile(byte[] bytes, string fileName, string folder);

        /// <summary>
        /// Removes the files of the sub-folder that none of usedPaths names.
        /// </summary>
        void DeleteUnusedFiles(IEnumerable<string> usedPaths, string folder);
    }
}
