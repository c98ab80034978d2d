using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http
{
    /// <summary>
    /// Implements ICategoryService over HTTP. Every route is relative, so the injected HttpClient
    /// must have a BaseAddress set.
    /// </summary>
    public class CategoryServiceHttp : ICategoryService
    {
        private readonly HttpClient _http;

        public CategoryServiceHttp(HttpClient http)
        {
            _http = http;
        }

        public async Task<List<Category>> GetAllAsync()
        {
            // A JSON null body becomes an empty list, so callers never receive null.
            return await _http.GetFromJsonAsync<List<Category>>("api/categories", HttpJsonOptions.Default) ?? new List<Category>();
        }

        public async Task<List<Category>> GetPathListAsync()
        {
            return await _http.GetFromJsonAsync<List<Category>>("api/categories/path-list", HttpJsonOptions.Default) ?? new List<Category>();
        }

        public Task<Category?> GetByIdAsync(int id)
        {
            return _http.GetFromJsonOrDefaultAsync<Category>($"api/categories/{id}");
        }

        public async Task<Category> CreateAsync(Category category)
        {
            var response = await _http.PostAsJsonAsync("api/categories", category, HttpJsonOptions.Default);
            await response.EnsureSuccessAsync();
            return await response.Content.ReadFromJsonAsync<Category>(HttpJsonOptions.Default)!;
        }

        public async Task<Category?> UpdateAsync(Category category)
        {
            // The PUT goes to the collection route, so the category's id travels only in the body.
            var response = await _http.PutAsJsonAsync("api/categories", category, HttpJsonOptions.Default);
            await response.EnsureSuccessAsync();
            // The return type is nullable, so a null JSON body reaches the caller as null.
            return await response.Content.ReadFromJsonAsync<Category>(HttpJsonOptions.Default);
        }

        public async Task DeleteAsync(int id)
        {
            var response = await _http.DeleteAsync($"api/categories/{id}");
            await response.EnsureSuccessAsync();
        }

        public async Task<Category> GetOrCreateByPathAsync(string typedText)
        {
            // The typed text is sent as is, and the server decides how to split it into a path.
            var response = await _http.PostAsJsonAsync("api/categories/get-or-create", new { path = typedText }, HttpJsonOptions.Default);
            await response.EnsureSuccessAsync();
            return await response.Content.ReadFromJsonAsync<Category>(HttpJsonOptions.Default)!;
        }
    }
}
