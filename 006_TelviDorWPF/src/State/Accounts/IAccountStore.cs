/*
 * Declares shared session state: the current account, a global shift and a worker shift. Each
 * shift has its own change event, and a general StateChanged event is also exposed.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Models;
using System;

namespace TelviDor.WPF.State.Accounts
{
    public interface IAccountStore
    {
        event Action GlobalShiftChanged;
        event Action WorkerShiftChanged;
        Shift GlobalShift { get; set; }
        WorkerShift WorkerShift { get; set; }
        bool HasGlobalShift { get; }
        bool HasWorkerShift { get; }
        event Action StateChanged;
        Account CurrentAccount { get; set; }

    }
}
