using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Server;

/// <summary>
/// Remembers, per user, which products he created himself, so that a user without the
/// product edit permission may still change his own products and only those.
/// The list is kept in a file beside the database file.
/// </summary>
internal static class OwnProducts
{
    private static readonly ConcurrentDictionary<(int User, int Product), long> Made = new();
    private static string? _file;
    private static readonly object FileGate = new();

    public static void Clear() => Made.Clear();

    public static void Load(string databaseFile)
    {
        Made.Clear();
        _file = string.IsNullOrWhiteSpace(databaseFile) || databaseFile.Contains(":memory:")
            ? null : databaseFile + ".own-products";
        if (_file is null || !File.Exists(_file)) return;
        try
        {
            foreach (var line in File.ReadAllLines(_file))
            {
                // Each line holds the user id, the product id and the product's CreatedAt in ticks.
                var part = line.Split(' ');
                if (part.Length == 3
                    && int.TryParse(part[0], out var user)
                    && int.TryParse(part[1], out var product)
                    && long.TryParse(part[2], out var stamp))
                    Made[(user, product)] = stamp;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Serilog.Log.Warning(ex, "JalneVik.Server: could not read {File}", _file);
        }
    }

    public static void Remember(IAuthService auth, Core.Entities.Product product)
    {
        var user = auth.CurrentUser;
        if (user is null) return;
        var stamp = product.CreatedAt.Ticks;
        if (Made.TryGetValue((user.Id, product.Id), out var held) && held == stamp) return;
        Made[(user.Id, product.Id)] = stamp;
        if (_file is null) return;
        try
        {
            lock (FileGate)
            {
                File.AppendAllText(_file, $"{user.Id} {product.Id} {stamp}\n");
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Serilog.Log.Warning(ex, "JalneVik.Server: could not write {File}", _file);
        }
    }

    /// <summary>Passes when the current user holds "Product.Edit", or when he created this product
    /// himself - the product must still carry the CreatedAt that was remembered for him.
    /// Otherwise a <see cref="PermissionDeniedException"/> is thrown.</summary>
    public static void RequireChange(IServiceProvider services, int productId)
    {
        var auth = services.GetRequiredService<IAuthService>();
        var user = auth.CurrentUser;
        if (user is not null && auth.HasPermission(user, "Product.Edit")) return;
        if (user is not null && Made.TryGetValue((user.Id, productId), out var stamp))
        {
            using var db = services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContext();
            // A missing product yields null, which never matches a stamp.
            var CreatedAt = db.Products.IgnoreQueryFilters().Where(p => p.Id == productId)
                .Select(p => (DateTime?)p.CreatedAt).FirstOrDefault();
            if (CreatedAt is not null && CreatedAt.Value.Ticks == stamp) return;
        }
        throw new PermissionDeniedException(services.GetRequiredService<Core.Interfaces.IStringLocalizer>().Get("Permission_Denied"));
    }
}
