/*
 * Implements the charge type service over HTTP. Each method builds a URL from the charge types
 * base address, sends the request through the injected HttpClient and reads JSON back. Write calls
 * check the response with EnsureSuccess before reading the returned entity.
 */
using System.Net.Http.Json;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

using JalneVik.Application.Interfaces;

public class ChargeTypeServiceHttp : IChargeTypeService
{
    private readonly HttpClient _http;

    public ChargeTypeServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<ChargeType>> GetAllAsync(bool includeInactive = false)
    {
        // The flag is lowercased, so the query reads includeInactive=true or false rather than
        // True; a null JSON body becomes an empty list.
        return await _http.GetFromJsonAsync<List<ChargeType>>(
            $"{ConfigHttp.BaseUrlChargeTypes}?includeInactive={includeInactive.ToString().ToLowerInvariant()}", ServerApiClient.JsonOptions) ?? new List<ChargeType>();
    }

    public Task<ChargeType?> GetByIdAsync(int id)
    {
        return _http.GetFromJsonAsync<ChargeType>(
            $"{ConfigHttp.BaseUrlChargeTypes}/{id}");
    }

    public async Task<ChargeType> CreateAsync(ChargeType chargeType)
    {
        var response = await _http.PostAsJsonAsync(
            $"{ConfigHttp.BaseUrlChargeTypes}/", chargeType, ServerApiClient.JsonOptions);

        await response.EnsureSuccess();

        return await response.Content.ReadFromJsonAsync<ChargeType>(ServerApiClient.JsonOptions);
    }

    public async Task<ChargeType> UpdateAsync(ChargeType chargeType)
    {
        // The URL carries no id, so the target is identified only by the serialized entity.
        var response = await _http.PutAsJsonAsync(
            $"{ConfigHttp.BaseUrlChargeTypes}/", chargeType, ServerApiClient.JsonOptions);

        await response.EnsureSuccess();

        return await response.Content.ReadFromJsonAsync<ChargeType>(ServerApiClient.JsonOptions);
    }

    public async Task DeleteAsync(int id)
    {
        var response = await _http.DeleteAsync(
            $"{ConfigHttp.BaseUrlChargeTypes}/{id}");

        // Nothing is read back; the status check alone decides success.
        await response.EnsureSuccess();
    }
}
