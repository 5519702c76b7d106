/*
 * Manages customer-screen images under a fixed media folder, with ImageServiceBase doing the
 * directory creation and file deletion.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.WebApi.Services.Image;
using Microsoft.AspNetCore.Hosting;

namespace TelviDor.WebApi.Services
{
    public class CustomerScreenMediaService : ImageServiceBase, ICustomerScreenMediaService
    {
        public override string BaseFolderPath => "media/customer_screen";

        public CustomerScreenMediaService(IWebHostEnvironment webHostEnvironment) : base(webHostEnvironment)
        {
            // Runs at construction, so the folder exists before any image is handled.
            CreateDirectory();
        }

        public void DeleteImage(string imagePath)
        {
            // A null or empty path is ignored and nothing is deleted.
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }

            DeleteImages(new[] { imagePath });
        }
    }
}
