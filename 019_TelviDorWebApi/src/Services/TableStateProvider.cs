/*
 * Keeps an in-memory busy flag per table id in a concurrent dictionary; the last reported state
 * wins, and a table never reported reads as free.
 */
using System.Collections.Concurrent;

namespace TelviDor.WebApi.Services
{
    public class TableStateProvider : ITableStateProvider
    {
        private ConcurrentDictionary<int, bool> _tablesStates = new ConcurrentDictionary<int, bool>();
        public void TableStateChanged(int tableId, bool state)
        {
             _tablesStates.AddOrUpdate(tableId, state, (int old, bool _new) =>
            {
                return state; // returns the new value to be stored in the dictionary
            });
        }

        public bool GetState(int tableId)
        {
            // TryGetValue leaves state false on a miss, so unknown or cleared tables read as not
            // busy.
            _tablesStates.TryGetValue(tableId, out var state);
            return state;
        }

        public void ClearStates()
        {
            _tablesStates.Clear();
        }

        public bool IsBusy(int tableId)
        {
           return GetState(tableId);
        }
    }
}
