/*
 * Manages the screen's shortcut buttons in the database, each pointing at a product or a category.
 * Every method opens its own short-lived context from the factory, makes its change, saves it, and
 * then writes an audit entry through the audit service. New buttons are placed at the end of the
 * ordering, one past the highest DisplayOrder. Delete only marks a button inactive, and the
 * duplicate checks and GetAllAsync look at active buttons only.
 */
using Microsoft.EntityFrameworkCore;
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
    /// <summary>
    /// Because each call creates and disposes its own context, no tracked entities are shared
    /// between method calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public QuickButtonService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    public async Task<List<QuickButton>> GetAllAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Eager-loads the product with its promotions and units, plus the category, so callers get
        // the entities detached and fully populated.
        return await context.QuickButtons.AsNoTracking()
            .Include(x => x.Product).ThenInclude(x => x.Promotions)
            .Include(x => x.Product).ThenInclude(x => x.Units)
            .Include(x => x.Category)
            .Where(x => x.IsActive)
            .OrderBy(x => x.DisplayOrder)
            .ToListAsync();
    }

    public async Task<QuickButton?> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Unlike GetAllAsync, this does not filter on IsActive, so deactivated buttons are still
        // returned; it returns null when the id is absent.
        return await context.QuickButtons.AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == id);
    }

    public async Task<QuickButton> CreateAsync(QuickButton button)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // The cast to int? makes MaxAsync return null on an empty table, which becomes 0 so the
        // first button gets order 1. Inactive rows count too, so with orders 1 to 4 stored, the
        // new button gets 5.
        var maxOrder = await context.QuickButtons.MaxAsync(x => (int?)x.DisplayOrder) ?? 0;
        button.DisplayOrder = maxOrder + 1;
        context.QuickButtons.Add(button);
        await context.SaveChangesAsync();

        // Comparing against a fresh default instance reports every set property as a change. It
        // runs after SaveChangesAsync so that button.Id holds the generated key.
        var (_, details) = AuditHelper.GetChanges(new QuickButton(), button);
        await _auditService.LogAsync(AuditActionType.Create, Entities.QuickButton, button.Id.ToString(),
            _localizer.Get(AppWords.QuickButtonAdded, Cultures.Persian), null, details);
        return button;
    }

    public async Task<QuickButton> CreateCategoryButtonAsync(int categoryId, string label, string? color)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        // Only active buttons block creation, so a category whose button was deactivated can be
        // added again.
        var alreadyExists = await context.QuickButtons
            .AnyAsync(b => b.IsActive && b.CategoryId == categoryId);
        if (alreadyExists)
            throw UserErrors.WithText(
                new InvalidOperationException(),
                AppErrors.QuickButtonDuplicateCategory
            );

        var category = await context.Categories.FindAsync(categoryId);
        if (category is null)
            throw UserErrors.WithText(
                new InvalidOperationException(),
                AppErrors.CategoryNotFound
            );

        // A button's Name is copied from the category, while Label and Color come from the caller,
        // and Color is defaulted when null.
        var maxOrder = await context.QuickButtons.MaxAsync(x => (int?)x.DisplayOrder) ?? 0;

        var button = new QuickButton
        {
            CategoryId = categoryId,
            Name = category.Name,
            Label = label,
            Color = color ?? "#4a7cf7",
            DisplayOrder = maxOrder + 1,
            IsActive = true,
        };

        context.QuickButtons.Add(button);
        await context.SaveChangesAsync();

        var (_, details) = AuditHelper.GetChanges(new QuickButton(), button);
        await _auditService.LogAsync(
            AuditActionType.Create,
            Entities.QuickButton,
            button.Id.ToString(),
            $"افزودن دکمه دسته‌بندی: {category.Name}",
            null,
            details
        );

        // The category is attached after saving so the caller receives the button with its
        // navigation filled in.
        button.Category = category;
        return button;
    }

    public async Task<List<QuickButton>> CreateManyAsync(IReadOnlyCollection<QuickButton> buttons)
    {
        // Empty input returns at once, before any context or transaction is opened.
        if (buttons.Count == 0)
            return [];

        await using var context = await _contextFactory.CreateDbContextAsync();
        // The duplicate lookup, the order calculation and the inserts are committed together.
        await using var transaction = await context.Database.BeginTransactionAsync();

        var incomingProductIds = buttons.Select(b => b.ProductId).Distinct().ToList();

        var existingProductIds = await context.QuickButtons
            .Where(b => b.IsActive && incomingProductIds.Contains(b.ProductId))
            .Select(b => b.ProductId)
            .ToHashSetAsync();

        var maxOrderBeforeInsert = await context.QuickButtons.MaxAsync(x => (int?)x.DisplayOrder) ?? 0;
        var displayOrder = maxOrderBeforeInsert;

        var added = new List<QuickButton>();

        // Keeps the first button per ProductId and skips products that already have an active
        // button. For example, incoming products 3, 3 and 7 with 7 already active and a max order
        // of 10 give one button for product 3, with order 11.
        foreach (var button in buttons.GroupBy(x => x.ProductId).Select(x => x.First()))
        {
            if (existingProductIds.Contains(button.ProductId))
                continue;

            button.DisplayOrder = ++displayOrder;
            button.IsActive = true;
            context.QuickButtons.Add(button);
            added.Add(button);
        }

        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        // The audit runs after the commit, and any failure is only logged, so the saved buttons
        // are still returned.
        if (added.Count > 0)
        {
            try
            {

                await _auditService.LogAsync(
                    AuditActionType.Create,
                    Entities.QuickButton,
                    "",
                    $"افزودن بوسیله جستجوی کالا {added.Count}",
                     null, null, null
                );
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "applying cartable audit failed");
            }
        }

        return added;
    }

    public async Task<QuickButton> UpdateAsync(QuickButton button)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Loaded untracked so that Update can attach the caller's instance without clashing with a
        // tracked entity of the same key.
        var existing = await context.QuickButtons.AsNoTracking().FirstOrDefaultAsync(x => x.Id == button.Id);
        if (existing is null)
            throw UserErrors.WithText(new Exception(), AppErrors.QuickButtonNotFound);
        var (oldValue, newValue) = AuditHelper.GetChanges(existing, button);

        // Update marks every property as modified, so the whole row is written from the caller's
        // object.
        context.QuickButtons.Update(button);
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Update, Entities.QuickButton, button.Id.ToString(),
            _localizer.Get(AppWords.QuickButtonUpdated, Cultures.Persian), oldValue, newValue);
        return button;
    }

    public async Task<bool> DeleteAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var button = await context.QuickButtons.FindAsync(id);
        if (button is null) return false;
        // This is a soft delete. Calling it on an already inactive button still returns true and
        // logs again.
        button.IsActive = false;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Delete, Entities.QuickButton, id.ToString(),
            _localizer.Get(AppWords.QuickButtonDeleted, Cultures.Persian));
        return true;
    }

    public async Task ReorderAsync(List<int> orderedIds)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Loads every button, inactive ones included, and numbers them by their position in the
        // list. For example, [9, 4] gives button 9 order 1 and button 4 order 2. Unknown ids are
        // skipped, and buttons not listed keep their old order.
        var buttons = await context.QuickButtons.ToListAsync();
        for (int i = 0; i < orderedIds.Count; i++)
        {
            var button = buttons.FirstOrDefault(b => b.Id == orderedIds[i]);
            if (button is not null) button.DisplayOrder = i + 1;
        }

        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Update, Entities.QuickButton, "", _localizer.Get(AppWords.QuickButtonRearranged, Cultures.Persian));
    }
}
