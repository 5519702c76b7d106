/*
 * Declares async product create and update, each taking and returning a CallCenterProductDto
 * inside a Result, plus delete by id reporting a bool.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterProductApiService
    {
        Task<Result<CallCenterProductDto>> CreateProduct(CallCenterProductDto product);
        Task<Result<CallCenterProductDto>> UpdateProduct(CallCenterProductDto product);
        Task<bool> DeleteProduct(int id);
    }
}
