namespace TelviDor.WebApi.Services.FiskalService
{
    /// <summary>
    /// The Regos fiscal register among the VCR providers.
    /// </summary>
    public interface IRegosService : IVCRProvider
    {
    }
}
