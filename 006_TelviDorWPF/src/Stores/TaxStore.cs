/*
 * Builds the view model for the settings from a VCRSetting entity: service and delivery codes and
 * titles, company data and VAT rate. The constructor leaves VCRSettingViewModel null, so
 * Initialize must run before it is read. A null entity is replaced by built-in defaults. The
 * Russian and Uzbek package unit labels are always fixed strings and never come from the entity.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.WPF.Stores
{
    public class TaxStore
    {
        public VCRSettingViewModel VCRSettingViewModel { get; set; }

        public TaxStore()
        {

        }

        /// <summary>
        /// Each call replaces VCRSettingViewModel with a new object, so edits made to the earlier
        /// instance are lost.
        /// </summary>
        public void Initialize(VCRSetting vCRSetting)
        {
            // With no stored setting, the defaults are empty company fields, "-" barcodes, and
            // fixed codes and titles for the service and delivery lines.
            if (vCRSetting == null)
                vCRSetting = new VCRSetting
                {
                    CompanyName = "",
                    CompnayAddress = "",
                    CompnayINN = "",
                    DeliverBarcode = "-",
                    DeliverIcps = "10112006004000000",
                    DeliverPackageCode = "1202229",
                    DeliverTitle = "Доставка",
                    ServiceBarcode = "-",
                    ServiceIcps = "10202002003000001",
                    ServiceTitle = "Обслуживание",
                    ServicePackageCode = "1372974"
                };

            // VATPercent is copied only when UseVAT is true and is 0 otherwise; for example,
            // UseVAT false with VATPercent 12 gives 0.
            VCRSettingViewModel = new VCRSettingViewModel()
            {
                Id = vCRSetting.Id,
                ServicePackageCode = vCRSetting.ServicePackageCode,
                ServiceTitle = vCRSetting.ServiceTitle,
                CompanyName = vCRSetting.CompanyName,
                CompnayAddress = vCRSetting.CompnayAddress,
                CompnayINN = vCRSetting.CompnayINN,
                DeliverBarcode = vCRSetting.DeliverBarcode,
                DeliverIcps = vCRSetting.DeliverIcps,
                DeliverPackageCode = vCRSetting.DeliverPackageCode,
                DeliverTitle = vCRSetting.DeliverTitle,
                ServiceBarcode = vCRSetting.ServiceBarcode,
                ServiceIcps = vCRSetting.ServiceIcps,
                VATPercent = vCRSetting.UseVAT ? vCRSetting.VATPercent : 0m,
                DeliverPackageRu = "услуга (раз)",
                DeliverPackageUz = "xizmat (marta)",
                ServicePackageUz = "xizmat (marta)",
                ServicePackageRu = "услуга (раз)"
            };
        }
    }

    /// <summary>
    /// A flat, mutable copy of the settings for the UI layer. Unlike the entity it has no UseVAT
    /// flag, so a VATPercent of 0 stands for no VAT.
    /// </summary>
    public class VCRSettingViewModel
    {
        public int Id { get; set; }

        public string ServiceIcps { get; set; }
        public string ServiceTitle { get; set; }
        public string ServicePackageCode { get; set; }
        public string ServiceBarcode { get; set; }
        public string DeliverPackageCode { get; set; }
        public string DeliverIcps { get; set; }
        public string DeliverBarcode { get; set; }
        public string DeliverTitle { get; set; }

        public string CompanyName { get; set; }
        public string CompnayAddress { get; set; }
        public string CompnayINN { get; set; }
        public decimal VATPercent { get; set; }

        /// <summary>
        /// Initialize fills these four labels with fixed text, the same for service and delivery.
        /// </summary>
        public string DeliverPackageRu { get; set; }
        public string DeliverPackageUz { get; set; }
        public string ServicePackageRu { get; set; }
        public string ServicePackageUz { get; set; }
    }
}
