/*
 * Keeps the quick-sell grid's buttons in the database. Each method opens and disposes its own
 * context from the factory, so no tracked entities are shared between calls. New buttons go to the
 * end of the grid: the code reads the highest DisplayOrder and adds one. Deleting only clears
 * IsActive. Writes are sent to the audit service only after SaveChangesAsync returns. Only
 * CreateManyAsync catches audit failures; elsewhere an audit exception reaches the caller after
 * the data is already saved.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class QuickButtonService : IQuickButtonService
{
    private readonly IStringLocalizer _localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public QuickButtonService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>Returns all active quick buttons ordered by display position.</summary>
    public async Task<List<QuickButton>> GetAllAsync()
    {
        // AsNoTracking returns detached entities. Product is included twice so that both its
        // Promotions and its Units are loaded. Inactive buttons are left out.
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.QuickButtons
            .AsNoTracking()
            .Include(b => b.Product)
                .ThenInclude(p => p!.Promotions)
            .Include(b => b.Product)
                .ThenInclude(p => p!.Units)
            .Include(b => b.Category)
            .Where(b => b.IsActive)
            .OrderBy(b => b.DisplayOrder)
            .ToListAsync();
    }

    public async Task<QuickButton?> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // There is no IsActive filter, so a soft-deleted button is still returned by id.
        return await context.QuickButtons
            .AsNoTracking()
            .FirstOrDefaultAsync(b => b.Id == id);
    }

    /// <summary>Adds a new button with DisplayOrder set to maxOrder+1 and logs AUDIT_201.</summary>
    public async Task<QuickButton> CreateAsync(QuickButton button)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // The int? cast makes MaxAsync yield null on an empty table instead of throwing, and ?? 0
        // makes the first button order 1. Inactive rows count too, so orders 1, 2 and 5 give 6.
        int maxOrder = await context.QuickButtons.MaxAsync(b => (int?)b.DisplayOrder) ?? 0;
        button.DisplayOrder = maxOrder + 1;

        context.QuickButtons.Add(button);
        await context.SaveChangesAsync();

        // This runs after the save, so button.Id holds the generated key. The button is compared
        // with a freshly constructed QuickButton, and only the second element of the result is
        // logged as details.
        var (_, details) = AuditHelper.GetChanges(new QuickButton(), button);
        await _auditService.LogAsync(
            AuditActionType.QuickButtonCreated,
            AuditKeys.Module_QuickButtons,
            button.Id.ToString(),
            _localizer.Get(AuditKeys.Msg_Created, AuditKeys.Entity_Prefix),
            details: details);

        return button;
    }

    /// <summary>
    /// Returns the inserted button; throws if the category already has an active button
    /// or does not exist.
    /// </summary>
    public async Task<QuickButton> CreateCategoryButtonAsync(int categoryId, string label, string? color)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        // Prevent duplicates — reject if the category already has an active button
        bool exists = await context.QuickButtons
            .AnyAsync(b => b.IsActive && b.CategoryId == categoryId);

        // Only active buttons block creation. A soft-deleted button for the same category does
        // not.
        if (exists)
            throw new InvalidOperationException("MSG_ALREADY_ON_QUICKSELL");

        // An unknown category throws before anything is added.
        var category = await context.Categories.FindAsync(categoryId)
            ?? throw new InvalidOperationException(AuditKeys.Msg_Not_Found);

        int maxOrder = await context.QuickButtons.MaxAsync(b => (int?)b.DisplayOrder) ?? 0;
        // The button's Name comes from the category. A null color falls back to the warning
        // colour.
        var button = new QuickButton
        {
            CategoryId   = categoryId,
            Name         = category.Name,
            Label        = label,
            Color        = color ?? AuditKeys.Colors_Warning,
            DisplayOrder = maxOrder + 1,
            IsActive     = true
        };

        context.QuickButtons.Add(button);
        await context.SaveChangesAsync();

        var (_, details) = AuditHelper.GetChanges(new QuickButton(), button);
        await _auditService.LogAsync(
            AuditActionType.QuickButtonCreated,
            AuditKeys.Module_QuickButtons,
            button.Id.ToString(),
            $"{AuditKeys.Msg_Created} {category.Name}",
            details: details);

        // The category loaded above is attached to the returned button.
        button.Category = category;
        return button;
    }

    /// <summary>
    /// Adds the given buttons, one per product, skipping any product that already
    /// has an active button. Returns the newly created buttons.
    /// </summary>
    public async Task<List<QuickButton>> CreateManyAsync(IReadOnlyCollection<QuickButton> buttons)
    {
        // An empty input returns at once, without opening a context or a transaction.
        if (buttons.Count == 0)
            return new List<QuickButton>();

        await using var context = await _contextFactory.CreateDbContextAsync();
        // The transaction covers the duplicate check, the max-order read and the inserts.
        await using var transaction = await context.Database.BeginTransactionAsync();

        // The distinct ids feed the Contains filter below.
        var productIds = buttons.Select(b => b.ProductId).Distinct().ToList();

        // Collect product IDs that already have an active button
        var existingProductIds = await context.QuickButtons
            .Where(b => b.IsActive && productIds.Contains(b.ProductId))
            .Select(b => b.ProductId)
            .ToHashSetAsync();

        int maxOrder = await context.QuickButtons.MaxAsync(b => (int?)b.DisplayOrder) ?? 0;

        var toAdd = new List<QuickButton>();

        // Group incoming buttons by product to pick one representative per product
        var representatives = buttons
            .GroupBy(b => b.ProductId)
            .Select(g => g.First());

        foreach (var button in representatives)
        {
            if (existingProductIds.Contains(button.ProductId))
                continue; // skip — already on grid

            // The pre-increment gives consecutive orders. With a current max of 4, two new buttons
            // get 5 and 6.
            button.DisplayOrder = ++maxOrder;
            button.IsActive     = true;
            context.QuickButtons.Add(button);
            toAdd.Add(button);
        }

        // If every product was skipped, this saves nothing and the empty list is returned.
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        if (toAdd.Count > 0)
        {
            // The audit runs after commit. A failure is only written to the Serilog log, so the
            // caller still receives the committed buttons.
            try
            {
                await _auditService.LogAsync(
                    AuditActionType.QuickButtonCreated,
                    AuditKeys.Module_QuickButtons,
                    AuditKeys.Entity_QuickButton,
                    $"{AuditKeys.Msg_Added} {toAdd.Count} {AuditKeys.Module_QuickButtons_Category}");
            }
            catch (Exception ex)
            {
                Log.Error(ex, AuditKeys.Msg_Error);
            }
        }

        return toAdd;
    }

    /// <summary>Saves the button and logs AUDIT_202 with old/new values.</summary>
    public async Task<QuickButton> UpdateAsync(QuickButton button)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        // The old row is read untracked so the incoming instance can be attached by Update without
        // clashing with a tracked entity of the same key.
        var oldButton = await context.QuickButtons
            .AsNoTracking()
            .FirstOrDefaultAsync(b => b.Id == button.Id);

        if (oldButton == null)
            throw new Exception(AuditKeys.Msg_Not_Found);

        // The old and new values are captured before the save so they can be logged.
        var (oldValues, newValues) = AuditHelper.GetChanges(oldButton, button);

        // Update marks the passed-in entity as modified, so its values overwrite the stored row.
        context.QuickButtons.Update(button);
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.QuickButtonUpdated, AuditKeys.Module_QuickButtons, button.Id.ToString(),
            _localizer.Get(AuditKeys.Msg_Updated, AuditKeys.Entity_Prefix),
            oldValues, newValues);

        return button;
    }

    /// <summary>Deactivates the button (soft-delete) and logs AUDIT_204. Returns false if not found.</summary>
    public async Task<bool> DeleteAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // FindAsync returns a tracked entity, so the IsActive change below is picked up by
        // SaveChangesAsync.
        var button = await context.QuickButtons.FindAsync(id);
        if (button == null) return false;

        // The row stays in the table and still counts toward the max DisplayOrder used by the
        // create methods.
        button.IsActive = false;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.QuickButtonDeleted, AuditKeys.Module_QuickButtons, id.ToString(),
            _localizer.Get(AuditKeys.Msg_Removed, AuditKeys.Entity_Prefix));
        return true;
    }

    /// <summary>Assigns sequential DisplayOrder values based on the position of each id in orderedIds.</summary>
    public async Task ReorderAsync(List<int> orderedIds)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // All buttons are loaded and tracked, including inactive ones.
        var buttons = await context.QuickButtons.ToListAsync();

        for (int i = 0; i < orderedIds.Count; i++)
        {
            // Unknown ids are skipped, and buttons absent from the list keep their old order. For
            // [9, 3], button 9 gets 1 and button 3 gets 2. If an id repeats, its last position
            // wins.
            var btn = buttons.FirstOrDefault(b => b.Id == orderedIds[i]);
            if (btn != null) btn.DisplayOrder = i + 1;
        }

        await context.SaveChangesAsync();
        // One audit entry is written per call, however many buttons moved.
        await _auditService.LogAsync(AuditActionType.QuickButtonUpdated, AuditKeys.Module_QuickButtons, AuditKeys.Entity_QuickButton, _localizer.Get(AuditKeys.Msg_Reordered, AuditKeys.Entity_Prefix));
    }
}
