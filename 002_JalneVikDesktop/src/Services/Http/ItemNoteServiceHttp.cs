/*
 * Stores item notes through a server API: each method sends one HTTP request on the injected
 * client using the shared JSON options, and write calls check the response before returning.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services.Http;

public class ItemNoteServiceHttp : IItemNoteService
{
    private readonly HttpClient tix;

    public ItemNoteServiceHttp(HttpClient http)
    {
        tix = http;
    }

    public async Task<List<ItemNote>> GetAllAsync(bool includeInactive = false)
    {
        // The flag is appended to the query route as "true" or "false". A null body yields an
        // empty list.
        return await tix.GetFromJsonAsync<List<ItemNote>>(ApiRoutes.ItemNotesQuery + includeInactive.ToString().ToLowerInvariant(), ServerApiClient.JsonOptions) ?? new List<ItemNote>();
    }

    public async Task<ItemNote> CreateAsync(ItemNote note)
    {
        var response = await tix.PostAsJsonAsync(ApiRoutes.ItemNotes, note, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        // Returns the note as the server sent it back, not the argument.
        return await response.Content.ReadFromJsonAsync<ItemNote>(ServerApiClient.JsonOptions);
    }

    public async Task<ItemNote> UpdateAsync(ItemNote note)
    {
        // No id is added to the route; the note travels only in the body.
        var response = await tix.PutAsJsonAsync($"{ApiRoutes.ItemNotes}", note, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ItemNote>(ServerApiClient.JsonOptions);
    }

    public async Task DeleteAsync(int id)
    {
        // The id is appended directly, with no separator added here.
        var response = await tix.DeleteAsync($"{ApiRoutes.ItemNotes}{id}");
        await response.EnsureSuccess();
    }
}
