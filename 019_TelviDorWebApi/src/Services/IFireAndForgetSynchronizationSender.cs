/*
 * Contract with a single void Execute, so callers get no task to await and no result back.
 */
namespace TelviDor.WebApi.Services
{
    public interface IFireAndForgetSynchronizationSender
    {
        void Execute();
    }
}
