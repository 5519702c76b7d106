/*
 * Menu data for a desktop client: categories, products and a separate favourites list, each
 * product optionally carrying modifier groups. Category and product objects are filled wholly
 * through their constructors, except ModifierGroups, which must be assigned afterwards. The
 * HasModifiers and HasRequiredModifiers flags are derived from that list on every read.
 */
using TelviDor.Shared.DTO.Modifier;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Shared.DTO
{
    public class DesktopMenu
    {
        /// <summary>
        /// Leaves all three collections null, so readers must handle null as well as empty.
        /// </summary>
        public DesktopMenu()
        {

        }
        /// <summary>
        /// Stores the given sequences as references; no copy or filtering is made, so a product may
        /// appear in both Products and FavouriteProducts.
        /// </summary>
        public DesktopMenu(IEnumerable<MDesktopProductCategory> categories, IEnumerable<MDesktopProduct> products, IEnumerable<MDesktopProduct> favouriteProducts)
        {
            Categories = categories;
            Products = products;
            FavouriteProducts = favouriteProducts;
        }

        public IEnumerable<MDesktopProductCategory> Categories { get; set; }

        public IEnumerable<MDesktopProduct> Products { get; set; }

        public IEnumerable<MDesktopProduct> FavouriteProducts { get; set; }
    }

    public class MDesktopProductCategory
    {
        public MDesktopProductCategory(int id, int? parentId, string title, string imageSource, int priority, int productsPerRow)
        {
            Id = id;
            ParentId = parentId;
            Title = title;
            ImageSource = imageSource;
            Priority = priority;
            ProductsPerRow = productsPerRow;
        }

        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a category can exist without a parent category.
        /// </summary>
        public int? ParentId { get; set; }

        public string Title { get; set; }

        public string ImageSource { get; set; }

        public int Priority { get; set; }

        public int ProductsPerRow { get; set; }
    }

    public class MDesktopProduct
    {
        /// <summary>
        /// The parameter order differs from the assignment order; isCatchWeight is the seventh
        /// argument, between isCombo and productCategoryId, so positional callers must match the
        /// signature. ModifierGroups is not a parameter and stays null here.
        /// </summary>
        public MDesktopProduct(int id, string title, decimal price, int priority, bool inSale, bool isCombo, bool isCatchWeight, int productCategoryId, int barCodePrinterId,
            string barCode, string icps, bool useInServicePercentage, bool useLabel, string imageSource)
        {
            Id = id;
            Title = title;
            Price = price;
            Priority = priority;
            InSale = inSale;
            IsCombo = isCombo;
            ProductCategoryId = productCategoryId;
            BarCodePrinterId = barCodePrinterId;
            BarCode = barCode;
            Icps = icps;
            UseInServicePercentage = useInServicePercentage;
            UseLabel = useLabel;
            IsCatchWeight = isCatchWeight;
            ImageSource = imageSource;
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public decimal Price { get; set; }

        public int Priority { get; set; }

        public bool InSale { get; set; }

        public bool IsCombo { get; set; }

        public int ProductCategoryId { get; set; }

        public int BarCodePrinterId { get; set; }

        public string BarCode { get; set; }

        public string Icps { get; set; }

        public bool UseInServicePercentage { get; set; }

        public bool UseLabel { get; set; }

        public bool IsCatchWeight { get; set; }

        public string ImageSource { get; set; }

        public IEnumerable<ProductModifierGroupDto> ModifierGroups { get; set; }

        /// <summary>
        /// False both when ModifierGroups is null and when it is empty; the null check comes first
        /// so Any is never called on null.
        /// </summary>
        public bool HasModifiers => ModifierGroups != null && ModifierGroups.Any();

        /// <summary>
        /// True as soon as any group has Required set; for groups [optional, required] this gives
        /// true, and for null or no required group it gives false. Each read enumerates the
        /// sequence again.
        /// </summary>
        public bool HasRequiredModifiers => ModifierGroups != null && ModifierGroups.Any(g => g.Required);
    }
}
