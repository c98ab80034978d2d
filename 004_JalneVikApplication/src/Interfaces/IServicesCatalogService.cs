using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// CRUD wrapper around the catalog tables of the service-order module —
/// <see cref="ServiceItem"/> (what we sell), <see cref="AssetType"/> (what we service),
/// <see cref="ServiceOrderStatus"/> (where each unit sits in the pipeline) — plus the
/// <see cref="Worker"/> catalogue.
/// </summary>
public interface IServicesCatalogService
{
    // ---- Services catalogue ----
    Task<List<ServiceItem>> GetServicesAsync(bool includeInactive = false);
    /// <summary>
    /// Save methods return a nullable entity, so callers must handle a null result.
    /// </summary>
    Task<ServiceItem?> SaveServiceAsync(ServiceItem service);
    /// <summary>
    /// Deletes return a CatalogDeleteResult rather than a bool.
    /// </summary>
    Task<CatalogDeleteResult> DeleteServiceAsync(int id);

    // ---- Asset types (TV, mobile, ...) ----
    Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false);
    Task<AssetType?> SaveAssetTypeAsync(AssetType assetType);
    Task<CatalogDeleteResult> DeleteAssetTypeAsync(int id);

    // ---- Order statuses ----
    Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false);
    Task<ServiceOrderStatus?> SaveOrderStatusAsync(ServiceOrderStatus status);
    Task<CatalogDeleteResult> DeleteOrderStatusAsync(int id);

    // ---- Workers ----
    Task<List<Worker>> GetWorkersAsync(bool includeInactive = false);
    Task<Worker?> SaveWorkerAsync(Worker worker);
    Task<CatalogDeleteResult> DeleteWorkerAsync(int id);

    // ---- Defaults ----
    Task EnsureDefaultsAsync();
}
