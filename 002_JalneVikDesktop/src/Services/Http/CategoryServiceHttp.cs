/*
 * Fulfils ICategoryService by calling a REST API under api/categories on the injected HttpClient,
 * serializing through the shared ServerApiClient.JsonOptions. Each write sends its request, awaits
 * EnsureSuccess on the response, then reads back the category the server returns.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http
{
    public class CategoryServiceHttp : ICategoryService
    {
        /// <summary>
        /// Paths below are relative, so this client needs a BaseAddress set for them to resolve.
        /// </summary>
        private readonly HttpClient _http;

        public CategoryServiceHttp(HttpClient http)
        {
            _http = http;
        }

        public async Task<List<Category>> GetAllAsync()
        {
            // A JSON body of literal null becomes an empty list, so callers can enumerate without
            // a null check.
            return await _http.GetFromJsonAsync<List<Category>>("api/categories", ServerApiClient.JsonOptions) ?? new List<Category>();
        }

        public async Task<List<Category>> GetPathListAsync()
        {
            // Same null-to-empty fallback as GetAllAsync, against the path-list endpoint.
            return await _http.GetFromJsonAsync<List<Category>>("api/categories/path-list", ServerApiClient.JsonOptions) ?? new List<Category>();
        }

        public Task<Category?> GetByIdAsync(int id)
        {
            return _http.GetAsync<Category>($"api/categories/{id}");
        }

        public async Task<Category> CreateAsync(Category category)
        {
            var response = await _http.PostAsJsonAsync("api/categories", category, ServerApiClient.JsonOptions);
            // Checked before reading the body, so an error response is not deserialized as a
            // Category.
            await response.EnsureSuccess();
            return await response.Content.ReadFromJsonAsync<Category>(ServerApiClient.JsonOptions)!;
        }

        public async Task<Category?> UpdateAsync(Category category)
        {
            var response = await _http.PutAsJsonAsync("api/categories", category, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            return await response.Content.ReadFromJsonAsync<Category>(ServerApiClient.JsonOptions);
        }

        public async Task DeleteAsync(int id)
        {
            var response = await _http.DeleteAsync($"api/categories/{id}");
            await response.EnsureSuccess();
        }

        public async Task<Category> GetOrCreateByPathAsync(string typedText)
        {
            // The raw text is wrapped in a one-property anonymous object to form the JSON request
            // body.
            var response = await _http.PostAsJsonAsync("api/categories/get-or-create-by-path", new { typedText }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            return await response.Content.ReadFromJsonAsync<Category>(ServerApiClient.JsonOptions)!;
        }
    }
}
