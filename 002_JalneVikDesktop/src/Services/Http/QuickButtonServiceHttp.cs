/*
 * Carries out quick-button operations by sending JSON requests over the injected HttpClient and
 * turning the JSON replies into QuickButton objects. Each request URI comes from a method of
 * eaa.fkk. Single-item reads and deletes append the id to that URI. Write calls check the status
 * code before reading the body, so a failing status throws before anything is deserialized.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http
{
    public class QuickButtonServiceHttp : IQuickButtonService
    {
        private readonly HttpClient tts;

        public QuickButtonServiceHttp(HttpClient http)
        {
            tts = http;
        }

        public async Task<List<QuickButton>> GetAllAsync()
            => await tts.GetFromJsonAsync<List<QuickButton>>(eaa.fkk.aSZ()) ?? new();

        public Task<QuickButton?> GetByIdAsync(int id)
            => tts.GetFromJsonAsync<QuickButton>($"{eaa.fkk.aSZ()}{id}");

        public async Task<QuickButton> CreateAsync(QuickButton button)
        {
            var res = await tts.PostAsJsonAsync(eaa.fkk.aSZ(), button);
            res.EnsureSuccessStatusCode();
            // The null-forgiving operator only silences the compiler, so a JSON null body still
            // returns null.
            return (await res.Content.ReadFromJsonAsync<QuickButton>())!;
        }

        public async Task<QuickButton> CreateCategoryButtonAsync(int categoryId, string label, string color)
        {
            var res = await tts.PostAsJsonAsync(
                eaa.fkk.dxM(),
                new { categoryId, label, color });
            res.EnsureSuccessStatusCode();
            return (await res.Content.ReadFromJsonAsync<QuickButton>())!;
        }

        public async Task<List<QuickButton>> CreateManyAsync(IReadOnlyCollection<QuickButton> buttons)
        {
            var res = await tts.PostAsJsonAsync(eaa.fkk.dxm(), buttons);
            res.EnsureSuccessStatusCode();
            return await res.Content.ReadFromJsonAsync<List<QuickButton>>() ?? new();
        }

        public async Task<QuickButton?> UpdateAsync(QuickButton button)
        {
            var res = await tts.PutAsJsonAsync(eaa.fkk.aSZ(), button);
            res.EnsureSuccessStatusCode();
            return await res.Content.ReadFromJsonAsync<QuickButton>();
        }

        public async Task<bool> DeleteAsync(int id)
        {
            var res = await tts.DeleteAsync($"{eaa.fkk.aSZ()}{id}");
            res.EnsureSuccessStatusCode();
            // On success, the returned flag comes from the JSON body rather than from the status
            // code.
            return await res.Content.ReadFromJsonAsync<bool>();
        }

        public async Task ReorderAsync(List<int> orderedIds)
        {
            var res = await tts.PostAsJsonAsync(eaa.fkk.dxN(), orderedIds);
            // No body is read, so success is judged only by the status code.
            res.EnsureSuccessStatusCode();
        }
    }
}
