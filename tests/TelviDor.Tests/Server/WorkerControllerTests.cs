/*
 * Tests worker log-in and worker management by calling WorkerController methods through the shared
 * server fixture and reading the IActionResult each one returns. Log-in results are unwrapped as
 * Result<AuthWorkerDto>, whose Value or ErrorCode the tests check. The create test works on one
 * worker in a fixed order: create, duplicate, search, update, log in with the old and new codes,
 * then delete. Each step relies on the database state the step before it left.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.Domain.Entities;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enums;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.WebApi.Controllers;
using Xunit;

namespace TelviDor.Tests.Server
{
    // Worker log-in and the worker list, through the controller as the server builds it
    // (its HTTP route is refused while the licence is expired).
    [Collection("server")]
    public class WorkerControllerTests(ServerFixture fixture)
    {
        /// <summary>
        /// Resolves a WorkerController from the shared fixture and runs the action on it.
        /// </summary>
        private Task<T> Call<T>(Func<WorkerController, Task<T>> action) => fixture.Call<WorkerController, T>(action);

        /// <summary>
        /// OkObjectResult and BadRequestObjectResult both derive from ObjectResult, so this one
        /// cast reads the Result body of either outcome.
        /// </summary>
        private static Result<AuthWorkerDto> LoginResult(IActionResult result) => (Result<AuthWorkerDto>)((ObjectResult)result).Value;

        [Fact]
        public async Task Login_TheSeededAdminWith1234_GivesItAndItsPermissions()
        {
            var result = await Call(c => c.Login(new LoginRequestDto("1234")));
            Assert.IsType<OkObjectResult>(result);
            var value = LoginResult(result).Value;
            Assert.Equal(("Admin", WorkerType.Admin), (value.Name, value.WorkerType));
            // Both sides are sorted, so only the set of permission names is compared and not their
            // order.
            Assert.Equal(Permissions.All().OrderBy(t => t), value.Permissions.OrderBy(t => t));
        }

        /// <summary>
        /// An unknown code and an empty code both end as a BadRequest carrying EntityNotFound.
        /// </summary>
        [Theory]
        [InlineData("9999")]
        [InlineData("")]
        public async Task Login_WithAWrongOrEmptyCode_IsRefused(string code)
        {
            var result = await Call(c => c.Login(new LoginRequestDto(code)));
            Assert.IsType<BadRequestObjectResult>(result);
            Assert.Equal(Constants.EntityNotFound, LoginResult(result).ErrorCode);
        }

        [Fact]
        public async Task CreateUpdateListAndDelete_AWorker()
        {
            var dto = new WorkerDto { Name = "Test cashier", Code = "5678", WorkerType = WorkerType.Cashier, Permissions = new[] { WorkerPermissionNames.CanPrint } };
            Assert.IsType<OkObjectResult>(await Call(c => c.Create(dto)));
            // Creating the same dto again reuses code 5678, which the controller refuses with
            // SameWorkerCodeError.
            var duplicate = await Call(c => c.Create(dto));
            Assert.Equal(Constants.SameWorkerCodeError, ((Result)((ObjectResult)duplicate).Value).ErrorCode);

            // Searching page 1 of 10 for the lower-case "test cash" must return exactly the
            // created "Test cashier".
            var page = await Call(c => c.GetWorkers(1, 10, "test cash"));
            var created = Assert.Single(page.Items);
            Assert.Equal(new[] { WorkerPermissionNames.CanPrint }, created.Permissions.Select(t => t.Name));

            // Create's result is not read, so the update takes the worker's Id from the list
            // result.
            dto.Id = created.Id;
            dto.Code = "5679";
            dto.Permissions = new[] { WorkerPermissionNames.CanCancel };
            Assert.IsType<OkObjectResult>(await Call(c => c.Update(dto)));
            // After the code changes, the old code no longer logs in, and the new code carries
            // only the replaced permission set.
            Assert.IsType<BadRequestObjectResult>(await Call(c => c.Login(new LoginRequestDto("5678"))));
            Assert.Equal(new[] { WorkerPermissionNames.CanCancel }, LoginResult(await Call(c => c.Login(new LoginRequestDto("5679")))).Value.Permissions);

            // After deletion the worker is missing from GetAll, and its code is refused at log-in.
            Assert.IsType<OkObjectResult>(await Call(c => c.Delete(created.Id)));
            Assert.DoesNotContain(await Call(c => c.GetAll()), t => t.Id == created.Id);
            Assert.IsType<BadRequestObjectResult>(await Call(c => c.Login(new LoginRequestDto("5679"))));
        }
    }
}
