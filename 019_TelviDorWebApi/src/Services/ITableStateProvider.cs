/*
 * Contract holding a busy flag per table id: it records a change, reads the flag and clears all
 * states.
 */
namespace TelviDor.WebApi.Services
{
    public interface ITableStateProvider
    {
        void ClearStates();

        bool GetState(int tableId);

        bool IsBusy(int tableId);

        void TableStateChanged(int tableId, bool isBusy);
    }
}
