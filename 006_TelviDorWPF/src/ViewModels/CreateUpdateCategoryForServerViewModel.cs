/*
 * Drives a dialog that creates a new product category or edits an existing one, including its
 * parent and image, and saves it through the category API service. OnDialogOpen sets the title,
 * works on a clone of the passed category, and loads the possible parents in the background. The
 * two image commands change ImagePath and the _imageChanged flag. ExecuteConfirmCommand packs the
 * category, and the image bytes only when the image changed, into a ProductMultiCategory. It then
 * calls update or create depending on whether the category already has an Id.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateCategoryForServerViewModel : ItemDialogViewModelBase<ProductCategory>
    {
        /// <summary>
        /// Cache for GetImageBytes: once filled, later calls return it without reading or encoding
        /// the image again.
        /// </summary>
        private byte[] _imageBytes;
        /// <summary>
        /// Tells the server whether the image must be replaced. Selecting a file sets it, and
        /// deleting sets it only for a saved category that had an image.
        /// </summary>
        private bool _imageChanged;
        private readonly ICategoryApiService? _categoryApiService;
        private ProductCategory _category;
        private ObservableCollection<ProductCategory> _parentCategories;
        private ProductCategory? _selectedParent;
        private string _imagePath;

        public ProductCategory Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }

        public ObservableCollection<ProductCategory> ParentCategories
        {
            get { return _parentCategories; }
            set { SetProperty(ref _parentCategories, value); }
        }

        public ProductCategory SelectedParent
        {
            get { return _selectedParent; }
            set { SetProperty(ref _selectedParent, value); }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set { SetProperty(ref _imagePath, value); }
        }

        public DelegateCommand SelectImageCommand { get; set; }
        public DelegateCommand DeleteImageCommand { get; set; }

        public CreateUpdateCategoryForServerViewModel(ModalNavigationStore storeBase, ICategoryApiService? categoryApiService) : base(storeBase)
        {
            _categoryApiService = categoryApiService;
            SelectImageCommand = new DelegateCommand(ExecuteSelectImageCommand);
            DeleteImageCommand = new DelegateCommand(ExecuteDeleteImageCommand);
            // A new category starts with InSale and DisplayGlobally switched on. OnDialogOpen
            // replaces it with a clone when an existing category is edited.
            Category = new ProductCategory() { InSale = true, DisplayGlobally = true };
        }

        private void ExecuteDeleteImageCommand()
        {
            ImagePath = null;
            // For a new category (Id 0) or one with no stored image, clearing the path is not a
            // change, so no image update is sent.
            if (Category.Id > 0 && Category.Image != null)
            {
                _imageChanged = true;
            }
        }

        private void ExecuteSelectImageCommand()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "image files (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp";
            dialog.FilterIndex = 1;
            dialog.Multiselect = true;

            var result = dialog.ShowDialog();
            if (result == true)
            {
                ImagePath = dialog.FileName;
                _imageChanged = true;
            }
        }

        public override async Task ExecuteConfirmCommand()
        {
            // No selected parent gives null, which makes the category top-level.
            Category.ProductCategoryId = SelectedParent?.Id;
            try
            {
                var productMultiCategory = CreateProductMultiCategory();
                Result result = null;
                // A positive Id means the category already exists, so it is updated. Id 0 means it
                // is created.
                if (Category.Id > 0)
                {
                    result = await _categoryApiService.UpdateCategoryOnCallCenterThenLocally(productMultiCategory);
                }
                else
                {
                    result = await _categoryApiService.CreateCategoryOnCallCenterThenLocally(productMultiCategory);
                }

                // A failed result leaves the dialog open with no message. Only exceptions are
                // shown to the user.
                if (result.IsSuccess)
                {
                    CloseDialogOnSuccess(Category);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void OnDialogOpen(ProductCategory? model)
        {
            Title = "Создание категории";
            if (model != null)
            {
                Title = "Изменение категории";
                // Edits go to a clone, so the caller's instance stays untouched unless the dialog
                // confirms and returns Category.
                Category = model.Clone();
                ImagePath = Category.Image;
            }
            // Runs on a thread pool thread, so the dialog opens without waiting for the category
            // list.
            Task.Run(async () =>
            {
                await InitializeCategories();
            });
        }

        public async Task InitializeCategories()
        {
            // Loads page 1 with Constants.DefaultAllItems as the size. It drops the category
            // itself and every category that has a parent, so only top-level categories can be
            // chosen as parents.
            var categories = (await _categoryApiService.Get(1, Constants.DefaultAllItems)).Items.Where(x => x.Id != Category.Id).Where(x => !x.ProductCategoryId.HasValue);
            // For a category with no parent, nothing matches the null ProductCategoryId, so
            // SelectedParent stays null.
            SelectedParent = categories.FirstOrDefault(x => x.Id == Category.ProductCategoryId);
            ParentCategories = new ObservableCollection<ProductCategory>(categories);
        }

        private ProductMultiCategory CreateProductMultiCategory()
        {
            // The stored Image becomes the current path, or null after the image was deleted.
            Category.Image = ImagePath;
            if (Category.ProductCategoryId.HasValue)
            {
                // An id of 0 is treated as no parent and sent as null.
                if (Category.ProductCategoryId == 0)
                {
                    Category.ProductCategoryId = null;
                }
            }

            return new ProductMultiCategory()
            {
                ProductCategory = Category,
                ImageBytes = _imageChanged ? GetImageBytes() : null,
                ImageChanged = _imageChanged,
                ImageName = GetImageName()
            };
        }

        /// <summary>
        /// Returns null when no image is set. Otherwise it returns the cached bytes, or the raw
        /// file bytes if ImagePath is an existing local file, or else the image built by
        /// CreateBitmapImageFromPath re-encoded as JPEG. If that builder returns null, the result
        /// is still null.
        /// </summary>
        public byte[] GetImageBytes()
        {
            if (ImagePath == null)
            {
                return null;
            }

            if (_imageBytes != null)
            {
                return _imageBytes;
            }
            else
            {

                if (File.Exists(ImagePath))
                {
                    _imageBytes = File.ReadAllBytes(ImagePath);
                    return _imageBytes;
                }

                var bitmapImage = ImagePath.CreateBitmapImageFromPath();
                if (bitmapImage != null)
                {

                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();

                    encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

                    // Save to a memory stream...
                    using (var stream = new MemoryStream())
                    {
                        encoder.Save(stream);
                        _imageBytes = stream.ToArray();
                    }
                }

                return _imageBytes;
            }
        }

        /// <summary>
        /// Returns only the file-name part of the path, so "C:\pics\cat.png" becomes "cat.png".
        /// With no image it returns an empty string.
        /// </summary>
        public string GetImageName()
        {
            if (ImagePath == null)
            {
                return string.Empty;
            }
            return Path.GetFileName(ImagePath);
        }
    }
}
