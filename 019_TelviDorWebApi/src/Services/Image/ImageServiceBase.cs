/*
 * Base for image services that keep files under the web root. The constructor reads WebRootPath
 * and calls the virtual CreateDirectory, which combines that root with the subclass's
 * BaseFolderPath, stores the result in _path and creates the folder. DeleteImages removes files
 * from _path by name only. SaveImage hashes the bytes, resizes the image to fit 600x600 and writes
 * it to wwwroot/img, returning the URL and hash.
 */
namespace TelviDor.WebApi.Services.Image;

using Microsoft.AspNetCore.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvidor.Application.Common.Services;

using PhotoSauce.MagicScaler;
using System;
using System.Security.Cryptography;

public abstract class ImageServiceBase
{
    
    public ImageServiceBase(IWebHostEnvironment webHostEnvironment)
    {
        _contentRoot = webHostEnvironment.WebRootPath;
        // This virtual call runs before any derived constructor body, so BaseFolderPath overrides
        // must not depend on state that subclass constructors set.
        CreateDirectory();
    }

    protected string _path;

    protected string _contentRoot;
    public abstract string BaseFolderPath { get; }
    public virtual void CreateDirectory()
    {
        _path = System.IO.Path.Combine(_contentRoot, BaseFolderPath);
        if (!System.IO.Directory.Exists(_path))
        {
            System.IO.Directory.CreateDirectory(_path);
        }
    }
    public virtual void DeleteImages(IEnumerable<string> imagePathes)
    {
        if(imagePathes == null)
        {
            return;
        }

        foreach (var item in imagePathes.Where(t => !String.IsNullOrWhiteSpace(t)))
        {
            // Only the file name is kept, so "/img/workers/a.png" resolves to a.png inside _path.
            var fileName = Path.GetFileName(item);
            var fileToDelete = System.IO.Path.Combine(_path, fileName);
            if (System.IO.File.Exists(fileToDelete))
            {
                System.IO.File.Delete(fileToDelete);
            }
        }
    }
    public virtual (string, string) SaveImage(byte[] imagesByte, string extension)
    {
        using var stream = new MemoryStream(imagesByte);

        using var sha256 = SHA256.Create();
        var hashBytes = sha256.ComputeHash(stream);
        var hash = BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();

        stream.Position = 0; // Reset stream position

        var fileName = Guid.NewGuid().ToString().Replace("-","") + extension;
        var path = System.IO.Path.Combine("wwwroot/img", fileName);
        using var fileStream = System.IO.File.Create(path);

        // Contain keeps the aspect ratio within the box. For example, a 1200x800 image comes out
        // at 600x400.
        MagicImageProcessor.ProcessImage(stream, fileStream, new ProcessImageSettings
        {
            Width = 600,
            Height = 600,
            ResizeMode = CropScaleMode.Contain
        });


        return ("/img/" + fileName, hash);

    }
}
