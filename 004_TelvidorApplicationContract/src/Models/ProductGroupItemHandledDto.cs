/*
 * Two flags returned after a product group item is handled: KioskMenu and IsChanged.
 */
namespace Telvidor.Application.Contract.Models
{
    public class ProductGroupItemHandledDto
    {
        public ProductGroupItemHandledDto(bool kioskMenu, bool isChanged)
        {
            KioskMenu = kioskMenu;
            IsChanged = isChanged;
        }

        public bool KioskMenu { get; set; }

        public bool IsChanged { get; set; }
    }
}
