/*
 * Declares async CRUD over SuggestionComment entities: create and update report a Result, while
 * delete returns only a bool.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ISuggestionCommentApiService
    {
        Task<List<SuggestionComment>> GetAllSuggestionComments();
        Task<Result> CreateSuggestionComment(SuggestionComment suggestionComment);
        Task<Result> UpdateSuggestionComment(SuggestionComment suggestionComment);
        Task<bool> DeleteSuggestionComment(int id);
    }
}
