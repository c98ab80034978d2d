using System.Reflection;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// Closes the mass-assignment hole on entity creates/updates.
/// Collections that form a document's own lines are honored
/// (a new invoice legitimately carries its initial items), but every other navigation
/// property of an entity is not bound from the request body, so a request cannot
/// attach or repoint related entities through it.
/// </summary>
internal static class RequestBodyRelations
{
    /// <summary>
    /// Builds a resolver that removes the setter of every navigation of an EF entity type,
    /// except collection navigations listed as the entity's own lines (e.g. Invoice → InvoiceCharge).
    /// Types without such navigations are left untouched.
    /// </summary>
    public static IJsonTypeInfoResolver Resolver(IModel model)
    {
        // Built once from the model when the resolver is created; later model changes are not
        // seen.
        var closed = new Dictionary<Type, HashSet<string>>();
        foreach (var entity in model.GetEntityTypes())
        {
            // Skip navigations are included so that many-to-many links are blocked as well.
            // Reference navigations are always blocked. A collection stays bindable only when its
            // (owner, child) pair is in OwnLines.
            var names = entity.GetNavigations().Cast<IReadOnlyNavigationBase>()
                .Concat(entity.GetSkipNavigations())
                .Where(n => !n.IsCollection || !OwnLines.Contains((entity.ClrType, n.TargetEntityType.ClrType)))
                .Select(n => n.PropertyInfo?.Name)   // null for shadow navigations — skipped at mapping time
                .OfType<string>()
                .ToHashSet();
            // Entities with nothing to block get no entry, so the modifier returns early for them.
            if (names.Count > 0) closed[entity.ClrType] = names;
        }

        var resolver = new DefaultJsonTypeInfoResolver();
        resolver.Modifiers.Add(typeInfo =>
        {
            // Only object contracts whose exact CLR type was recorded are changed; arrays,
            // primitives and unlisted types keep default binding.
            if (typeInfo.Kind != JsonTypeInfoKind.Object || !closed.TryGetValue(typeInfo.Type, out var blocked))
                return;
            foreach (var prop in typeInfo.Properties)
            {
                // Matches on the CLR member name, not the JSON name, so a renamed JSON property is
                // still blocked.
                if (prop.AttributeProvider is MemberInfo member && blocked.Contains(member.Name))
                    prop.Set = null;   // navigation stays readable, never bound
            }
        });
        return resolver;
    }

    /// <summary>
    /// Pairs match exact CLR types from the EF model. A new child collection that should be bound
    /// from the body needs its pair added here.
    /// </summary>
    private static readonly HashSet<(Type Entity, Type Child)> OwnLines = new()
    {
        (typeof(Invoice), typeof(InvoiceItem)),
        (typeof(Invoice), typeof(InvoiceCharge)),
        (typeof(Product), typeof(ProductBarcode)),
        (typeof(Product), typeof(ProductUnit)),
        (typeof(PurchaseOrder), typeof(PurchaseOrderItem)),
        (typeof(PurchaseOrder), typeof(PurchaseOrderExpense)),
        (typeof(Station), typeof(StationItem)),
        (typeof(ItemNote), typeof(ItemNoteSection)),
        (typeof(SizeGroup), typeof(ProductSize)),
        (typeof(ServiceOrder), typeof(ServiceOrderLine)),
        (typeof(ServiceOrder), typeof(ServiceOrderAssetValue)),
        (typeof(ServiceOrderLine), typeof(ServiceOrderMaterial)),
        (typeof(ServiceItem), typeof(ServiceResource)),
        (typeof(ServiceItem), typeof(ServiceOption)),
        (typeof(ServiceOption), typeof(ServiceOptionPart)),
        (typeof(AssetType), typeof(AssetField)),
    };
}
