/*
 * Declares typed and text reads and writes of keyed preferences for the current user, plus a
 * setter naming the user by id.
 */
using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    public interface IUserPreferencesService
    {
        Task<string?> GetPreferenceAsync(string key);
        Task<T?> GetPreferenceAsync<T>(string key, T? defaultValue = default);
        Task SetPreferenceAsync<T>(string key, T value);
        Task SetPreferenceAsync(string key, string value);
        Task SetPreferenceForUserAsync(int userId, string key, string value);
    }
}
