/*
 * Declares listing, creating, updating and deleting user cards. The three writes report success
 * only as a bool, and updates take their own DTO type.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IUserCardApiService
    {
        Task<IEnumerable<UserCardDto>> GetUserCardList();

        Task<bool> CreateUserCard(UserCardDto userCardDto);

        Task<bool> UpdateUserCard(UserCardUpdateDto userCardUpdateDto);

        Task<bool> DeleteUserCard(int id);
    }
}
