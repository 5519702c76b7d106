/*
 * Declares one asynchronous call that prints a bar code request and returns no value.
 */
using TelviDor.Shared.Request;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPrintApiService
    {
        Task PrintBarCode(BarCodeRequest barCodeRequest);
    }
}
