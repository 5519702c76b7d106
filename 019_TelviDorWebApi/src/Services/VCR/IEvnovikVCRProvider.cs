using TelviDor.WebApi.Services;

namespace TelviDor.Application.Contract.Services
{
    /// <summary>
    /// The Evnovik fiscal register among the VCR providers.
    /// </summary>
    public interface IEvnovikVCRProvider : IVCRProvider
    {
    }
}
