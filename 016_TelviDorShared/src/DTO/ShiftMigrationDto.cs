/*
 * Reports how many shifts are still left to migrate.
 */
namespace TelviDor.Shared.DTO
{
    public class ShiftMigrationDto
    {
        public int LeftToMigrate { get; set; }
    }
}
