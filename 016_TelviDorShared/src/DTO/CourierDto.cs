/*
 * Carries a courier's id and, as strings, the name, photo, car title, plate number and phone
 * number.
 */
namespace TelviDor.Shared.DTO
{
    public class CourierDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Photo { get; set; }
        public string CarTittle { get; set; }
        public string PlateNumber { get; set; }
        public string PhoneNumber { get; set; }
    }
}
