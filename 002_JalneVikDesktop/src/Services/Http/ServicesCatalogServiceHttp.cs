using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Cliente HTTP del servicio remoto de catalogos operativos.
/// </summary>
public class ServicesCatalogServiceHttp : IServicesCatalogService
{
    // Ruta de la API de servidor que este cliente invoca.
    private const string ApiPath = "/api/services-catalog";

    private readonly HttpClient _http;

    /// <summary>
    /// Every request uses a relative URL, so the client needs a BaseAddress set.
    /// </summary>
    public ServicesCatalogServiceHttp(HttpClient http)
    {
        _http = http;
    }

    // Bool invariante con minusculas para los parametros de consulta del servidor.
    private static string ToQueryFlag(bool value) => value.ToString().ToLowerInvariant();

    // Ejecuta una peticion de borrado de catalogo y trata la respuesta como un resultado.
    private async Task<CatalogDeleteResult> SendDeleteAsync(string url)
    {
        var response = await _http.DeleteAsync(url);
        // The status is handled before the body is read as a delete result.
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<CatalogDeleteResult>(ServerApiClient.JsonOptions))!;
    }

    #region Servicios
    /// <summary>
    /// Pass only the segment after ApiPath, because GetListAsync adds the prefix.
    /// </summary>
    public Task<List<ServiceItem>> GetServicesAsync(bool includeInactive = false) =>
        GetListAsync<ServiceItem>("services", includeInactive);

    public Task<ServiceItem> SaveServiceAsync(ServiceItem service) =>
        PostAsync<ServiceItem>($"{ApiPath}/services", service);

    public Task<CatalogDeleteResult> DeleteServiceAsync(int id) =>
        SendDeleteAsync($"{ApiPath}/services/{id}");
    #endregion

    #region Tipos de aparato
    public Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false) =>
        GetListAsync<AssetType>("asset-types", includeInactive);

    public Task<AssetType> SaveAssetTypeAsync(AssetType assetType) =>
        PostAsync<AssetType>($"{ApiPath}/asset-types", assetType);

    public Task<CatalogDeleteResult> DeleteAssetTypeAsync(int id) =>
        SendDeleteAsync($"{ApiPath}/asset-types/{id}");
    #endregion

    #region Estados de orden
    public Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false) =>
        GetListAsync<ServiceOrderStatus>("order-statuses", includeInactive);

    public Task<ServiceOrderStatus> SaveOrderStatusAsync(ServiceOrderStatus status) =>
        PostAsync<ServiceOrderStatus>($"{ApiPath}/order-statuses", status);

    public Task<CatalogDeleteResult> DeleteOrderStatusAsync(int id) =>
        SendDeleteAsync($"{ApiPath}/order-statuses/{id}");
    #endregion

    #region Trabajadores
    public Task<List<Worker>> GetWorkersAsync(bool includeInactive = false) =>
        GetListAsync<Worker>("workers", includeInactive);

    public Task<Worker> SaveWorkerAsync(Worker worker) =>
        PostAsync<Worker>($"{ApiPath}/workers", worker);

    public Task<CatalogDeleteResult> DeleteWorkerAsync(int id) =>
        SendDeleteAsync($"{ApiPath}/workers/{id}");
    #endregion

    #region Operaciones generales
    /// <summary>Solicita al servidor que siembre los catalogos por defecto.</summary>
    public async Task EnsureDefaultsAsync()
    {
        // A null content sends the POST with no body.
        var response = await _http.PostAsync($"{ApiPath}/ensure-defaults", null);
        await response.EnsureSuccess();
    }

    // Consulta una lista aplicando el filtro de inactivos de servidor; nunca devuelve null.
    private async Task<List<T>> GetListAsync<T>(string path, bool includeInactive)
    {
        // Unlike the other calls, a non-success status throws HttpRequestException here and is not
        // routed through TratarErrorAsync. A JSON null body becomes an empty list.
        return await _http.GetFromJsonAsync<List<T>>(
                        $"{ApiPath}/{path}?includeInactive={ToQueryFlag(includeInactive)}", ServerApiClient.JsonOptions)
                    ?? new List<T>();
    }

    // Crea o actualiza un catalogo en servidor y devuelve la entidad resultante.
    private async Task<T> PostAsync<T>(string path, object body)
    {
        // Here path must already start with ApiPath, whereas GetListAsync adds the prefix itself.
        var response = await _http.PostAsJsonAsync(path, body, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<T>(ServerApiClient.JsonOptions))!;
    }
    #endregion
}
