using TelviDor.WebApi.Services.Image;
using Microsoft.AspNetCore.Hosting;

namespace TelviDor.WebApi.Services;

/// <summary>
/// Stores kiosk media files under the "media/kiosk" folder; the folder is created when the service
/// is constructed.
/// </summary>
public class KioskMediaService : ImageServiceBase, IKioskMediaService
{
    public override string BaseFolderPath => "media/kiosk";

    public KioskMediaService(IWebHostEnvironment webHostEnvironment) : base(webHostEnvironment)
    {
        CreateDirectory();
    }
}
