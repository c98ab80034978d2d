/*
 * Carries one product's stock adjustment; ProductVariantId defaults to null, so constructor
 * callers may omit it.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Enums;

namespace JalneVik.Server


{

    record InventoryAdjustStockRequest(
     int ProductId,
     double Quantity,
     MovementType Type,
     string Reason,
     int? ProductUnitId,
     int? OpenedItemId,
     int? ProductVariantId = null);

}
