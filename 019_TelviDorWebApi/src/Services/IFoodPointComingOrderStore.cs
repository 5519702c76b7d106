/*
 * Holds incoming orders by article id, with a loop that is started and stopped explicitly.
 */
namespace TelviDor.WebApi.Services
{
    public interface IFoodPointComingOrderStore
    {
        void StartLoop();
        void Stop();
        void AddOrder(int articulId);
        void RemoveOrder(int articulId);
    }
}
