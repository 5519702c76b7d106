/*
 * Worker image store that inherits all saving and deleting from the base class and only sets its
 * folder, img/workers, under the web root.
 */
namespace TelviDor.WebApi.Services.Image;


using Microsoft.AspNetCore.Hosting;

using System.Security.Cryptography;

using Telvidor.Application.Common.Services;

using Microsoft.AspNetCore.Hosting;

public class WorkerImageService : ImageServiceBase, IWorkerImageService
{
    public WorkerImageService(IWebHostEnvironment webHostEnvironment) : base(webHostEnvironment)
    {
    }

    public override string BaseFolderPath => "img/workers";
}
