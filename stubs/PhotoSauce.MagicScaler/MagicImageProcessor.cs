// Stand-in for PhotoSauce.MagicScaler, which is not served: only the members the server calls,
// handing the work to SixLabors.ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace PhotoSauce.MagicScaler
{
    public enum CropScaleMode
    {
        // Scales the image to fit within Width x Height, keeping its aspect ratio.
        Contain
    }

    public sealed class ProcessImageSettings
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public CropScaleMode ResizeMode { get; set; }
    }

    public static class MagicImageProcessor
    {
        // Reads the image from imgStream, resizes it and writes it to outStream in the format it came in.
        public static void ProcessImage(Stream imgStream, Stream outStream, ProcessImageSettings settings)
        {
            using var image = Image.Load(imgStream, out var format);
            image.Mutate(x => x.Resize(new ResizeOptions
            {
                Size = new Size(settings.Width, settings.Height),
                Mode = ResizeMode.Max
            }));
            image.Save(outStream, format);
        }
    }
}
