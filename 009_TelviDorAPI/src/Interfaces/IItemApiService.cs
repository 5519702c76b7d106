namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Full item contract: paged read, delete, create and update.
    /// </summary>
    public interface IItemApiService<TModel> : IGetAndDeleteApiService<TModel>, ICreateApiService<TModel>, IUpdateApiService<TModel>
    {
    }
}
