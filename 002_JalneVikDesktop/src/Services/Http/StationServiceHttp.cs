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
            // bool.ToString() yields "True"/"False", so it is lowercased to send "true"/"false" in
            // the query. A null body becomes an empty list.
            return await _http.GetFromJsonAsync<List<Station>>($"api/stations?includeInactive={includeInactive.ToString().ToLowerInvariant()}", JsonDefaults.Options) ?? new();
        }

        public Task<Station?> GetByIdAsync(int id) =>
            _http.GetFromJsonOrNullAsync<Station>($"api/stations/{id}");

        public async Task<Station> CreateAsync(Station station)
        {
            var response = await _http.PostAsJsonAsync("api/stations", station, JsonDefaults.Options);
            // Checked before reading the body, so a rejected request ends here instead of
            // deserializing the error payload as a Station.
            await response.EnsureSuccessAsync();
            // A JSON null body would still come back as null despite the non-nullable return type.
            return (await response.Content.ReadFromJsonAsync<Station>(JsonDefaults.Options))!;
        }

        public async Task<Station?> UpdateAsync(Station station)
        {
            var response = await _http.PutAsJsonAsync("api/stations", station, JsonDefaults.Options);
            await response.EnsureSuccessAsync();
            return await response.Content.ReadFromJsonAsync<Station?>(JsonDefaults.Options);
        }

        public async Task DeleteAsync(int id)
        {
            var response = await _http.DeleteAsync($"api/stations/{id}");
            await response.EnsureSuccessAsync();
        }
    }
}
