/*
 * Two-way mapping between domain ProductCategory entities and an editable category view model. The
 * entity's ProductCategoryId becomes ParentId and is copied back the same way.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Models.ViewModels
{
    public class ProductCategoryViewModel : ViewModelBase
    {
        public int Id { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Only ParentId goes through SetProperty; the other properties are plain auto-properties.
        /// </summary>
        private int? _parentId;

        public int? ParentId
        {
            get { return _parentId; } 
            set { SetProperty(ref _parentId, value); }
        }

        public string Image { get; set; }

        public int Priority { get; set; }


        /// <summary>
        /// Deferred Select, so a new view model is created on each enumeration.
        /// </summary>
        public static IEnumerable<ProductCategoryViewModel> BuildIn (IEnumerable<ProductCategory> productCategories)
        {
            return productCategories.Select(x => new ProductCategoryViewModel()
            {
                Id = x.Id, ParentId = x.ProductCategoryId, Title = x.Title, Image = x.Image, Priority = x.Priority
            });
        }
        /// <summary>
        /// Only id, parent, title, image and priority are carried back, and the products stay
        /// unset. This is also deferred.
        /// </summary>
        public static IEnumerable<ProductCategory> BuildOut (IEnumerable<ProductCategoryViewModel> productCategoryViewModels)
        {
            return productCategoryViewModels.Select(x => new ProductCategory()
            {
                Id = x.Id, ProductCategoryId = x.ParentId, Title = x.Title, Image = x.Image, Priority = x.Priority
            });
        }
    }
}
