namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Paged read and delete for one model type.
    /// </summary>
    public interface IGetAndDeleteApiService<TModel> : IGetApiService<TModel>, IDeleteApiService<TModel>
    {
    }
}
