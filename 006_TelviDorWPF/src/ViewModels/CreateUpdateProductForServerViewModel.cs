/*
 * A create-or-update dialog for a product that is saved on the server first and then locally, with
 * at most one photo. Picking an image replaces ImagePath and ProductPhoto, queues the old saved
 * photo in _deletedProductPhotos and sets _imageChanged. Deleting clears the path and also queues
 * the old photo. On confirm, CreateProductDto gets the bytes through GetImageBytes, wraps them
 * with the file name in a single ProductPhotoDto and puts that on the DTO built by MapProduct. A
 * positive Product.Id selects update, any other value selects create, and the dialog closes only
 * when the result succeeds; any exception is shown in a message box.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Stores;
using TelviDor.WPF.Util;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.ViewModels
{
    public class CreateUpdateProductForServerViewModel : CreateUpdateProductViewModelBase
    {
        /// <summary>
        /// This field caches the encoded image. It is cleared each time a new file is chosen, so
        /// GetImageBytes reads that new file.
        /// </summary>
        private byte[] imageBytes;
        /// <summary>
        /// This flag is sent as ImageChanged, so a swapped or removed photo can be told apart from
        /// a photo that was left alone.
        /// </summary>
        private bool _imageChanged;

        public ProductPhoto ProductPhoto { get; set; }

        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            set { SetProperty(ref _imagePath, value); }
        }


        public DelegateCommand SelectImageCommand { get; set; }
        public DelegateCommand DeleteImageCommand { get; set; }

        public CreateUpdateProductForServerViewModel(ModalNavigationStore modalNavigationStore, ICategoryApiService categoriApiService, 
            IProductApiService productApiService, IDialogNavigationService dialogNavigationService
            , IProductGroupApiService productGroupApiService)
          : base(modalNavigationStore, categoriApiService, null, dialogNavigationService, productGroupApiService, productApiService)
        {
            SelectImageCommand = new DelegateCommand(ExecuteSelectImageCommand);
            DeleteImageCommand = new DelegateCommand(ExecuteDeleteImageCommand);
            
        }

        private void ExecuteDeleteImageCommand()
        {
            ImagePath = null;
            // Only a photo that belongs to a saved product is queued for removal. An unsaved photo
            // is simply dropped along with the path.
            if (ProductPhoto != null && ProductPhoto.ProductId > 0)
            {
                _deletedProductPhotos.Add(ProductPhoto);
                _imageChanged = true;
            }
        }

        private void ExecuteSelectImageCommand()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "image files (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp",
                FilterIndex = 1,
                Multiselect = true
            };

            // ShowDialog returns a nullable bool. The pattern test treats both false and null as
            // no choice made.
            var dialogBool = dialog.ShowDialog();

            if (dialogBool is true)
            {
                ImagePath = dialog.FileName;
                // Clearing the cache makes GetImageBytes read the newly chosen file instead of the
                // previous one.
                imageBytes = null;
                if (ProductPhoto != null && ProductPhoto.Id > 0)
                {
                    _deletedProductPhotos.Add(ProductPhoto);
                }

                // The new photo holds only the local path. Its bytes are read later, when the
                // dialog is confirmed.
                ProductPhoto = new ProductPhoto { PhotoPath = ImagePath, ProductId = Product.Id };
                _imageChanged = true;
            }
        }

        public override async Task ExecuteConfirmCommand()
        {
            try
            {
                ProductDto productDto = CreateProductDto();
               
                Result<Product> result = null;

                // A positive Id means the product already exists, so it is updated. Zero or a
                // negative Id creates it.
                if (Product.Id > 0)
                {
                    result = await _productApiService.UpdateProductOnServerThenLocally(productDto);
                }
                else
                {
                    result = await _productApiService.CreateProductOnServerThenLocally(productDto);
                }
                // A failed result leaves the dialog open and shows no message.
                if (result.IsSuccess)
                {

                    CloseDialogOnSuccess(1);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        public override ProductDto CreateProductDto()
        {
            Product.BarCode = BarCode;
            byte[] imageBytes = GetImageBytes();
            var productPhotoDtos = Enumerable.Empty<ProductPhotoDto>();

            // With no path, or a read that produced no bytes, the DTO gets an empty photo list
            // rather than null.
            if (imageBytes is not null && imageBytes.Length > 0)
            {
                productPhotoDtos = new[]
                {
                    new ProductPhotoDto
                    {
                        ImagesByte = imageBytes, Name = GetImageName()
                    }
                };
            }

            var productDto = MapProduct();
            productDto.ProductPhotos = productPhotoDtos;
            // The photos and ImageChanged are set on the DTO only after MapProduct has built it.
            productDto.ImageChanged = _imageChanged;

            return productDto;
        }

        protected override async Task Initialize()
        {
            // The categories are fetched once. AllCategories keeps the full list, and Categories
            // is a bindable copy of it.
            var categories = await _categoriApiService.Get(1, Constants.DefaultAllItems);
            AllCategories = categories.Items;
            Categories = new ObservableCollection<ProductCategory>(categories.Items);

            // If ProductPhoto has not been set, ImagePath becomes null and GetImageBytes later
            // returns null.
            ImagePath = ProductPhoto?.PhotoPath;
        }

        public byte[] GetImageBytes()
        {
            if (ImagePath is null)
            {
                return null;
            }

            // The bytes are cached in the field after the first read. A photo picked later
            // clears this cache.
            if (imageBytes is not null)
            {
                return imageBytes;
            }

            // A path that exists on disk is read as raw bytes. Any other path goes through
            // CreateBitmapImageFromPath and is re-encoded as JPEG in memory.
            if (File.Exists(ImagePath))
            {
                imageBytes = File.ReadAllBytes(ImagePath);
                return imageBytes;
            }


            var bitmapImage = ImagePath.CreateBitmapImageFromPath();

            if (bitmapImage is not null)
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    imageBytes = ms.ToArray();
                }
            }

            // If no bitmap could be made, this returns null and CreateProductDto sends no photo.
            return imageBytes;
        }

        public string GetImageName()
        {
            if (ImagePath is null)
            {
                // There is no image here, so this returns an empty string. CreateProductDto only
                // asks for a name when bytes exist.
                return string.Empty;
            }

            return Path.GetFileName(ImagePath);
        }
    }
}
