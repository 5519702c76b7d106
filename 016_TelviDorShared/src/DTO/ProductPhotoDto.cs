/*
 * Pairs a product photo's id and name with its raw image bytes.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductPhotoDto
    {
        public string Name { get; set; }

        public int Id { get; set; }

        public byte[] ImagesByte { get; set; }
    }
}
