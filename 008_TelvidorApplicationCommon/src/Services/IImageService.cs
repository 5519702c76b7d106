using System.Collections.Generic;

namespace Telvidor.Application.Common.Services
{
    /// <summary>
    /// Saving returns both a web-relative path and an absolute disk path.
    /// </summary>
    public interface IImageService
    {
        (string pathRelativeWeb, string pathAbsolute) SaveImage(byte[] imagesByte, string extension);
        void DeleteImages(IEnumerable<string> imagePathes);
    }
}
