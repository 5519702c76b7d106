namespace TelviDor.WebApi.Services.VCR.YesPos
{
    /// <summary>
    /// The YesPos fiscal register among the VCR providers.
    /// </summary>
    public interface IYesposService : IVCRProvider
    {
    }
}
