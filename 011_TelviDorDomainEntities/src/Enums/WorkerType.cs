/*
 * Each role has an explicit number from 0 to 10. A new role should take the next number so that
 * existing values keep their meaning.
 */
namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Role of a worker.
    /// </summary>
    public enum WorkerType
    {
        Waiter = 0,
        Cashier = 1,
        Admin = 2,
        Warehouseman = 3,
        Courier = 4,
        InternalEmployee = 5,
        Cook = 6,
        Stationary = 7,
        Creator = 8,
        Closer = 9,
        In = 10,
    }
}
