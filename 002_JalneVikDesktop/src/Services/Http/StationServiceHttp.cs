/*
 * Implements the station service over HTTP, mapping each operation to a call under api/stations
 * with the shared ServerApiClient.JsonOptions. Writes pass the response through EnsureSuccess
 * before reading any body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http
{
    public class StationServiceHttp : IStationService
    {
        private readonly HttpClient _http;

        public StationServiceHttp(HttpClient http)
        {
            _http = http;
        }

        public async Task<List<Station>> GetAllAsync(bool includeInactive = false)
        {
            // bool.ToString gives "True" or "False", so it is lowercased (false becomes
            // includeInactive=false). A null JSON body becomes an empty list.
            return await _http.GetFromJsonAsync<List<Station>>($"api/stations?includeInactive={includeInactive.ToString().ToLowerInvariant()}", ServerApiClient.JsonOptions) ?? new();
        }

        public Task<Station?> GetByIdAsync(int id) =>
            _http.GetAsync<Station>($"api/stations/{id}");

        public async Task<Station> CreateAsync(Station station)
        {
            var response = await _http.PostAsJsonAsync("api/stations", station, ServerApiClient.JsonOptions);
            // The status is checked first, so a failed response is never parsed as a station.
            await response.EnsureSuccess();
            // The null-forgiving operator assumes the server returns the created station.
            return (await response.Content.ReadFromJsonAsync<Station>(ServerApiClient.JsonOptions))!;
        }

        public async Task<Station?> UpdateAsync(Station station)
        {
            // The PUT targets the collection path, so the station is identified only by its
            // serialized body.
            var response = await _http.PutAsJsonAsync("api/stations", station, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            return await response.Content.ReadFromJsonAsync<Station?>(ServerApiClient.JsonOptions);
        }

        public async Task DeleteAsync(int id)
        {
            // No body is read here. Only the status is checked.
            var response = await _http.DeleteAsync($"api/stations/{id}");
            await response.EnsureSuccess();
        }
    }
}
