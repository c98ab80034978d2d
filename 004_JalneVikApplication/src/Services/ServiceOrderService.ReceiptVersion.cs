using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    // Build the data for the thermal reprint of a Service Order receipt.
    // Composes Customer (name, phone, address), ServiceOrder items with STI icons,
    // related Invoice totals (payment method + total amount), and owner phone.
    public async Task<ServiceOrderReceiptDto?> GetServiceOrderReceiptDataAsync(int serviceOrderId)
    {
        using var db = await _contextFactory.CreateDbContextAsync();

        var so = await db.ServiceOrders
            .AsNoTracking()
            .Include(s => s.Customer)
            .FirstOrDefaultAsync(s => s.Id == serviceOrderId);

        if (so == null) return null;

        // STI icon lookup
        var stiInfo = await _financialMovementService.GetStiInfoBySalesIdsAsync(new[] { serviceOrderId });
        // Orders with no STI entry show "?" so the header line always has an icon.
        string stiIcon = stiInfo.ContainsKey(serviceOrderId) ? stiInfo[serviceOrderId] : "?";

        // Fetch service order item(s) for the description
        var items = await _serviceOrderItemService.GetByServiceOrderIdAsync(so.Id);
        // Each item prints on its own line; with no items a placeholder keeps the description
        // line.
        string description = items.Any()
            ? string.Join("\n", items.Select(i => i.EquipmentDescription))
            : "Serviço não descrito";

        // Customer phone: mobile preferred, then landline
        string? customerPhone = null;
        if (so.Customer != null)
        {
            // A blank or whitespace-only mobile falls back to the landline; if both are blank, the
            // phone line is still emitted with empty text.
            if (!string.IsNullOrWhiteSpace(so.Customer.Mobile)) customerPhone = so.Customer.Mobile;
            else if (!string.IsNullOrWhiteSpace(so.Customer.Landline)) customerPhone = so.Customer.Landline;
        }

        // Resolve customer address using the shared helper
        string? addressLine1 = null, addressLine2 = null, addressLine3 = null;
        if (so.Customer?.AddressId != null)
        {
            var addrLines = await _addressService.GetAddressLinesSimpleAsync(so.Customer.AddressId);
            // Only the first three address lines are used; a missing first line gets a
            // placeholder, missing later ones print as empty text.
            if (addrLines.Count > 0) addressLine1 = addrLines[0];
            if (addrLines.Count > 1) addressLine2 = addrLines[1];
            if (addrLines.Count > 2) addressLine3 = addrLines[2];
        }

        // Build the list of receipt lines
        var lines = new List<ReceiptLineDto>
        {
            new ReceiptLineDto { Icon = stiIcon, Text = So.LeftBookmark },
            new ReceiptLineDto { Icon = "👤", Text = so.Customer?.Name ?? "Cliente não encontrado", Indent = 1 },
            new ReceiptLineDto { Icon = "📞", Text = customerPhone ?? "", Indent = 1 },
            new ReceiptLineDto { Icon = "🧾", Text = $"OS #{so.Number}", Indent = 1 },
            new ReceiptLineDto { Icon = "🏠", Text = addressLine1 ?? "Endereço não cadastrado", Indent = 1 },
            new ReceiptLineDto { Icon = "📍", Text = addressLine2 ?? "", Indent = 1 },
            new ReceiptLineDto { Icon = "🧭", Text = addressLine3 ?? "", Indent = 1 },
            new ReceiptLineDto { Icon = "📝", Text = description, Indent = 1 }
        };

        // Visual separator before Payment section (only when invoice exists)
        var invoice = await db.Invoices
            .AsNoTracking()
            .Include(i => i.Payments)
            .FirstOrDefaultAsync(i => i.ServiceOrderId == serviceOrderId);

        if (invoice != null)
        {
            lines.Add(new ReceiptLineDto { Icon = "", Text = So.MidlineBookmark });
        }

        // Payment section (only when invoice exists)
        if (invoice != null)
        {
            string paymentMethodLabel = "—";
            // If the stored method text does not parse, the "—" label is kept instead of failing
            // the receipt.
            if (Enum.TryParse<PaymentMethod>(invoice.PaymentMethod, out var pm))
                paymentMethodLabel = GetPaymentMethodLabel(pm);

            lines.Add(new ReceiptLineDto { Icon = "💳", Text = paymentMethodLabel });

            // Add payment method additional information (parcelas, bandeira, proof, etc.)
            var paymentAdditionalInfo = BuildPaymentAdditionalInfoLines(invoice);
            // Extra payment lines must sit between the method line and the total, so this has to
            // come before the total is added.
            lines.AddRange(paymentAdditionalInfo);

            // N2 uses the current culture, so 1234.5 prints as "1,234.50" under en-US or
            // "1.234,50" under pt-BR.
            lines.Add(new ReceiptLineDto { Icon = "💰", Text = $"{invoice.TotalAmount:N2}" });
        }

        // Closing separator
        lines.Add(new ReceiptLineDto { Icon = "", Text = So.RightBookmark });

        // Owner contact info footer
        var setting = await _settingService.GetByKeyAsync("ownerPhone");
        string? ownerPhone = setting?.Value;

        var footerItems = new List<SystemSetting>();
        // Without a non-blank owner phone the footer is an empty list, never null.
        if (!string.IsNullOrWhiteSpace(ownerPhone))
        {
            footerItems.Add(new SystemSetting { Key = "ownerPhone", Value = ownerPhone });
        }

        return new ServiceOrderReceiptDto
        {
            Lines = lines,
            FooterItems = footerItems
        };
    }
}
