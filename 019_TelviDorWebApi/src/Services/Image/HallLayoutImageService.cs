/*
 * Stores hall layout images. The base constructor creates img/layout under the web root, but this
 * SaveImage override writes the bytes unchanged, without resizing, to wwwroot/img relative to the
 * current directory. It returns the public "/img/" URL together with a lowercase hex SHA-256 of
 * the bytes.
 */
namespace TelviDor.WebApi.Services.Image;


using Microsoft.AspNetCore.Hosting;

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using Telvidor.Application.Common.Services;

using Microsoft.AspNetCore.Hosting;

public class HallLayoutImageService : ImageServiceBase, IHallLayoutImageService
{
    public HallLayoutImageService(IWebHostEnvironment webHostEnvironment) : base(webHostEnvironment)
    {
    }
    public override string BaseFolderPath => "img/layout";

    public override (String, String) SaveImage(byte[] imagesByte, String extension)
    {
        using var stream = new MemoryStream(imagesByte);

        using var sha256 = SHA256.Create();
        var hashBytes = sha256.ComputeHash(stream);
        var hash = BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();

        // Hashing reads the stream to its end. Without this rewind, CopyTo would write an empty
        // file.
        stream.Position = 0; // Reset stream position

        // "N" gives 32 hex digits with no hyphens. The extension is appended as given, so it must
        // include its dot, as in ".png".
        var fileName = string.Format("{0:N}{1}", Guid.NewGuid(), extension);
        var path = System.IO.Path.Combine("wwwroot/img", fileName);

        using var fileStream = System.IO.File.Create(path);
        stream.CopyTo(fileStream);

        return ("/img/" + fileName, hash);

    }
}
