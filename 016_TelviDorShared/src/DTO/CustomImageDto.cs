/*
 * Holds raw image bytes together with their file extension.
 */
namespace TelviDor.Shared.DTO
{
    public class CustomImageDto
    {
        public byte[] ImageBytes { get; set; }
        public string Extension { get; set; }
    }
}
