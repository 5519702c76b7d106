/*
 * Caches the list of food-point connections fetched from the company API service and lets callers
 * change the connection flags of the cached items. The list is loaded lazily: whenever it is null
 * or empty, the next GetFoodPointConnections call fetches it again, so a failed load or an empty
 * result is retried on the next call.
 */
using System.Collections.Concurrent;
using TelviDor.Shared.Models;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using CompanyConnection = TelviDor.Shared.Models.CompanyConnection;

namespace TelviDor.WebApi.Stores;

public class FoodPointsStore
{
    private readonly ICompanyApiService _companyApiService;

    public ConcurrentBag<CompanyConnection>? FoodPoints { get; set; }

    public FoodPointsStore(ICompanyApiService companyApiService)
    {
        _companyApiService = companyApiService;
        FoodPoints = new();
    }

    public async Task<List<CompanyConnection>> GetFoodPointConnections()
    {
        if (FoodPoints is null || FoodPoints.Count == 0)
        {
            try
            {
                // The service results are copied into new CompanyConnection objects, so the cache
                // holds no references to the objects the service returned.
                FoodPoints = new(await LoadFoodPoints());
            }
            catch (Exception e)
            {
                // On failure the error is written to the console and the cache is left empty,
                // which makes the next call try again.
                Console.WriteLine(e.ToString());
                FoodPoints = new();
            }
        }
        
        // The returned list is a new list, but it holds the same objects as the cache, so changing
        // IsConnected on them changes the cache.
        return FoodPoints.ToList();
    }

    public async Task<List<CompanyConnection>> ReloadFoodPointConnections()
    {
        // Clearing the cache makes the next call fetch again from the service.
        FoodPoints.Clear();

        var foodPoints = await GetFoodPointConnections();
        
        return foodPoints;
    }
    

    /// <summary>
    /// Looks only at the cache and never loads it, so before the first load this returns null.
    /// </summary>
    public string? GetFoodPointTitle(int id) => FoodPoints?.FirstOrDefault(f => f.Id == id)?.Title;

    public void ConnectionChanged(CompanyConnection companyConnection)
    {
        // A connection with an unknown id is ignored; no new entry is added to the cache.
        var existingPoint = FoodPoints?.FirstOrDefault(x => x.Id == companyConnection.Id);
        if (existingPoint != null)
            existingPoint.IsConnected = companyConnection.IsConnected;
    }

    public void DisconnectAll()
    {
        if (FoodPoints is null)
            return;
        
        foreach (var item in FoodPoints)
        {
            item.IsConnected = false;
        }
    }

    private async Task<IEnumerable<CompanyConnection>> LoadFoodPoints()
    {
        var foodPoints = await _companyApiService.GetCompanyConnectionsList();
        
        return foodPoints.Select(f => new CompanyConnection
        {
            IsConnected = f.IsConnected,
            Id = f.Id,
            Title = f.Title
        });
    }
}
