using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Replaces the order's asset values with a fresh snapshot built from source. It throws when
    /// the asset type is missing or deleted, or when a required active field is blank.
    /// </summary>
    private async Task ApplyAssetDataAsync(
        ServiceOrder entity,
        JalneVikDbContext db,
        ServiceOrder source)
    {
        // ── Limpar existentes — nunca toca em Lines ──────────────
        foreach (var v in entity.AssetValues.ToList())
            db.ServiceOrderAssetValues.Remove(v);
        // Each old row is removed from the context and from the collection, so the rebuilt list
        // starts empty.
        entity.AssetValues.Clear();

        // ── Sem tipo selecionado → O.S genérica ──────────────────
        if (source.AssetTypeId is null)
        {
            entity.AssetTypeId   = null;
            entity.AssetTypeName = null;
            return;
        }

        var assetTypeId = source.AssetTypeId.Value;

        // ── Carregar tipo com campos ativos, ordenados ────────────
        var assetType = await db.AssetTypes
            .Include(t => t.Fields)
            .FirstOrDefaultAsync(t => t.Id == assetTypeId)
            ?? throw UserErrors.WithText(
                new ArgumentException("Tipo de ativo não encontrado."),
                AppErrorDefinitions.InvalidServiceHomeSchedule);

        entity.AssetTypeId   = assetType.Id;
        entity.AssetTypeName = assetType.Name;

        // ── Snapshot campo a campo ────────────────────────────────
        var sortOrder = 0;
        // Ordering by Id breaks ties between equal SortOrder values, so the snapshot order is
        // always the same.
        foreach (var field in assetType.Fields
                     .Where(f => f.IsActive)
                     .OrderBy(f => f.SortOrder)
                     .ThenBy(f => f.Id))
        {
            // Only the first value per field is used, and a whitespace-only value counts as empty.
            var raw = source.AssetValues
                .FirstOrDefault(v => v.AssetFieldId == field.Id)?.Value?.Trim()
                ?? string.Empty;

            // Campo vazio
            if (string.IsNullOrEmpty(raw))
            {
                if (field.IsRequired)
                    throw UserErrors.WithText(
                        new ArgumentException($"O campo '{field.Name}' é obrigatório."),
                        AppErrorDefinitions.InvalidServiceHomeSchedule,
                        field.Name);

                // opcional vazio → não persiste
                continue;
            }

            // Normaliza e valida pelo tipo declarado
            var normalized = NormalizeFieldValue(field, raw);

            // sortOrder advances only for stored values, so skipped optional fields leave no gaps:
            // kept fields are numbered 1..n.
            entity.AssetValues.Add(new ServiceOrderAssetValue
            {
                AssetFieldId = field.Id,
                FieldName    = field.Name,   // SNAPSHOT — congela o nome no histórico
                Value        = normalized,   // já normalizado (ex: "2024-05-13" para Date)
                SortOrder    = ++sortOrder   // mantém ordem do campo no gabarito
            });
        }
    }

    /// <summary>
    /// Every line's commission is recomputed from scratch. Lines that are skipped end with no
    /// worker and an amount of 0.
    /// </summary>
    private async Task RecalculateCommissionsAsync(
        ServiceOrder entity,
        decimal debitValue,
        DiscountScope scope,
        JalneVikDbContext db)
{
    // Fator líquido após o desconto da O.S
    var discountAmount = ComputeOrderDiscountAmount(entity, debitValue, scope);

    // Pré-carregar ServiceItems das linhas de serviço (1 query)
    var serviceIds = entity.Lines
        .Where(l => l.ProductId == null && l.ServiceItemId.HasValue)
        .Select(l => l.ServiceItemId!.Value)
        .Distinct()
        .ToList();

    var serviceItems = await db.ServiceItems
        .Where(s => serviceIds.Contains(s.Id))
        .ToDictionaryAsync(s => s.Id);

    // Pré-carregar Workers (1 query) — inclui o fallback global
    var workerIds = entity.Lines
        .Select(l => l.WorkerId ?? entity.WorkerId)
        .Where(id => id.HasValue)
        .Select(id => id!.Value)
        .Distinct()
        .ToList();

    var workers = await db.Workers
        .Where(w => workerIds.Contains(w.Id))
        .ToDictionaryAsync(w => w.Id);

    // Calcular comissão de cada linha
    foreach (var line in entity.Lines)
{
    // The reset comes first so that parts, lines with no worker and rework lines never keep an
    // earlier commission.
    line.CommissionWorkerId = null;
    line.CommissionAmount   = 0m;

    // Linhas de peça — não produzem comissão
    if (line.ProductId is not null)
        continue;

    // Worker da linha de serviço — com fallback para o header
    var workerId = line.WorkerId ?? entity.WorkerId;
    if (workerId is null)
        continue;

    if (!workers.TryGetValue(workerId.Value, out var worker))
        continue;

    // Taxa: worker global → item (sobrescreve se preenchido)
    var commType  = worker.CommissionType;
    var commValue = worker.CommissionValue;

    // The item's rate replaces the worker's only when the item's type is not None.
    if (line.ServiceItemId.HasValue &&
        serviceItems.TryGetValue(line.ServiceItemId.Value, out var svc) &&
        svc.CommissionType != CommissionType.None)
    {
        commType  = svc.CommissionType;
        commValue = svc.CommissionValue;
    }

    // Percentage: LineTotal 200 at 10 gives 20.00. Fixed: 5 per unit at Quantity 3 gives 15.00.
    var baseComissao = commType switch
    {
        CommissionType.Percentage => Math.Round(line.LineTotal * commValue / 100m, 2),
        CommissionType.Fixed      => Math.Round(commValue * line.Quantity, 2),
        _                         => 0m
    };

    // Comissão calculada sobre valor líquido (desconto rateado proporcional)
    var comissaoLiquida = Math.Round(baseComissao * discountAmount, 2);

    // A zero or negative net commission is never recorded.
    if (comissaoLiquida <= 0m)
        continue;

    // O.S de retrabalho não gera comissão
    if (entity.ReworkOfOrderId is not null)
        continue;

    line.CommissionWorkerId = workerId;
    line.CommissionAmount   = comissaoLiquida;
}
}
}
