/*
 * Stores uploaded images under the web root's img folder and deletes them by name. Each saved
 * image gets a random GUID file name and is resized to fit within 600×600. The save returns the
 * public URL path together with a SHA-256 hex digest of the uploaded bytes.
 */
using PhotoSauce.MagicScaler;
using Telvidor.Application.Common.Services;
using Microsoft.AspNetCore.Hosting;
using System.Security.Cryptography;
using System.IO;
using System;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace TelviDor.WebApi.Services
{
    public class ImageService : IImageService
    {
        private readonly ILogger<ImageService> _logger;
        private string _path;
        private string _contentRoot;

        public ImageService(IWebHostEnvironment webHostEnvironment, ILogger<ImageService> logger)
        {
            _contentRoot = webHostEnvironment.WebRootPath;
            // Creating the folder once at construction means later saves and deletes can assume it
            // exists.
            _path = Path.Combine(_contentRoot, "img");
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
            _logger = logger;
        }

        public void DeleteImages(IEnumerable<string> imagePathes)
        {
            if (imagePathes is null)
            {
                return;
            }

            foreach (var imagePath in imagePathes)
            {
                if (!string.IsNullOrWhiteSpace(imagePath))
                {
                    // Only the file name is kept, so any directory part of the given path or URL
                    // is dropped and the delete stays inside the img folder.
                    var fileName = Path.GetFileName(imagePath);
                    var physicalPath = Path.Combine(_path, fileName);
                    // Names whose file is already gone are skipped rather than raising an error.
                    if (File.Exists(physicalPath))
                    {
                        File.Delete(physicalPath);
                    }
                }
            }
        }

        public (string, string) SaveImage(byte[] imagesByte, string extension)
        {
            using var ms = new MemoryStream(imagesByte);
            using var sha256 = SHA256.Create();
            byte[] hash = sha256.ComputeHash(ms);
            // The 32-byte hash becomes 64 lowercase hex characters with the dashes removed.
            var hashString = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            // `ComputeHash` read the stream to its end, so it is rewound before the image is
            // processed.
            ms.Position = 0;
            // The GUID without dashes gives a 32-character name, so repeated uploads never
            // collide, whatever their hash.
            var newFileName = Guid.NewGuid().ToString().Replace("-", "") + extension;
            var newFilePath = Path.Combine("wwwroot/img", newFileName);
            using var fs = File.Create(newFilePath);
            // Contain mode scales the image to fit inside 600×600 while keeping its aspect ratio.
            MagicImageProcessor.ProcessImage(ms, fs, new ProcessImageSettings
            {
                Width = 600,
                Height = 600,
                ResizeMode = CropScaleMode.Contain
            });

            return (reletiveUrliamge: "/img/" + newFileName, md5: hashString);
        }
    }
}
