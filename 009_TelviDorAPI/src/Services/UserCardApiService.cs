/*
 * Implements the user card calls over the shared TelviDorHttpClient against the userCard routes.
 * Each write serializes its DTO to UTF-8 JSON and sends it. The list read relies on the client's
 * typed GetAsync to deserialize the reply. Create and update succeed only on status 200, whereas
 * delete accepts any 2xx status.
 */
namespace TelviDor.API.Services
{
    using TelviDor.API.Interfaces;
    using TelviDor.Shared.DTO;
    using Newtonsoft.Json;
    using Shared.Models;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class UserCardApiService : IUserCardApiService
    {
        private readonly TelviDorHttpClient _client;

        public UserCardApiService(TelviDorHttpClient client)
        {
            _client = client;
        }

        public async Task<bool> CreateUserCard(UserCardDto userCardDto)
        {

            var uri = "userCard/";
            var content = new StringContent(JsonConvert.SerializeObject(userCardDto), System.Text.Encoding.UTF8, "application/json");
            var respone = await _client.PostAsync(uri, content);
            // Only a 200 reply counts as success, so a 201 or 204 returns false here, unlike
            // DeleteUserCard.
            return respone.StatusCode == HttpStatusCode.OK ? true : false;
        }

        public async Task<bool> DeleteUserCard(int id)
        {
            // The id travels in the path, so the DELETE carries no body; id 9 gives userCard/9.
            var uri = $"userCard/{id}";
            var respone = await _client.DeleteAsync(uri);
            return respone.IsSuccessStatusCode;
        }

        public async Task<IEnumerable<UserCardDto>> GetUserCardList()
        {
            var uri = $"userCard/all";
            var respone = await _client.GetAsync<IEnumerable<UserCardDto>>(uri);
            return respone;
        }

        public async Task<bool> UpdateUserCard(UserCardUpdateDto userCardUpdateDto)
        {
            // Uses the same route as CreateUserCard; the PUT verb rather than POST is what marks
            // this as an update.
            var uri = "userCard/";
            var content = new StringContent(JsonConvert.SerializeObject(userCardUpdateDto), System.Text.Encoding.UTF8, "application/json");
            var respone = await _client.PutAsync(uri, content);
            return respone.StatusCode == HttpStatusCode.OK ? true : false;
        }
    }
}
