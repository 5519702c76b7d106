using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Completes an order together with the QuavonoOperationMethod chosen for it.
    /// </summary>
    public class OrderQuavonoRequest
    {
        public ICompleteOrderDto CompleteOrderDto { get; set; }

        public QuavonoOperationMethod QuavonoMethod { get; set; }
    }
}
