/*
 * Adds nothing to ProductGroupItemDto beyond an empty parameterless constructor.
 */
namespace TelviDor.Shared.DTO;

public class UpdateGroupItemDto : ProductGroupItemDto
{
    public UpdateGroupItemDto()
    {
    }
}
