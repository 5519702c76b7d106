using System.Collections.Generic;

namespace Telvidor.Application.Common.Services
{
    /// <summary>
    /// Saving returns the web-relative path and the hash of the saved bytes.
    /// </summary>
    public interface IImageService
    {
        (string, string) SaveImage(byte[] imagesByte, string extension);
        void DeleteImages(IEnumerable<string> imagePathes);
    }
}
