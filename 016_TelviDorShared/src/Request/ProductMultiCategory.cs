/*
 * A product category plus optional image data: the raw bytes, the file extension and an
 * ImageChanged flag for whether the image was replaced.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Request
{
    public class ProductMultiCategory
    {
        public ProductCategory ProductCategory { get; set; }
        public byte[] ImageBytes { get; set; }
        public string ImageExtension { get; set; }
        public bool ImageChanged { get; set; }
    }
}
