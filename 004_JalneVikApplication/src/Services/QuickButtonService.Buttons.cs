/*
 * Manages quick buttons in the database: it reads the active ones in display order, creates
 * single, category and batch buttons, updates them, soft-deletes them and reorders them. Each
 * method opens its own context from the factory and disposes it before returning. New buttons take
 * a DisplayOrder one past the current maximum, and inactive rows count toward that maximum. Each
 * audit entry is written only after SaveChanges succeeds, so a failed save logs nothing.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public class QuickButtonService : IQuickButtonService
    {
        private readonly IStringLocalizer _localizer;
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;

        public QuickButtonService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService auditService, IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        /// <summary>
        /// Only active buttons are returned, sorted by DisplayOrder. Product is included twice
        /// because each ThenInclude branch, promotions and units, needs its own Include path.
        /// </summary>
        public async Task<List<QuickButton>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.QuickButtons
                .AsNoTracking()
                .Include(q => q.Product)
                .ThenInclude(p => p.Promotions)
                .Include(q => q.Product)
                .ThenInclude(p => p.Units)
                .Include(q => q.Category)
                .Where(q => q.IsActive)
                .OrderBy(q => q.DisplayOrder)
                .ToListAsync();
        }

        /// <summary>
        /// Returns the button whether or not it is active, or null when the id is missing. No
        /// navigations are loaded.
        /// </summary>
        public async Task<QuickButton?> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.QuickButtons
                .AsNoTracking()
                .FirstOrDefaultAsync(q => q.Id == id);
        }

        public async Task<QuickButton> CreateAsync(QuickButton button)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The cast to int? lets Max over an empty table yield null, which becomes 0, so the
            // first button gets order 1. A maximum of 7 gives 8.
            int maxOrder = await context.QuickButtons
                .MaxAsync(q => (int?)q.DisplayOrder) ?? 0;

            button.DisplayOrder = maxOrder + 1;
            context.QuickButtons.Add(button);
            await context.SaveChangesAsync();

            // Diffing against a blank QuickButton yields the saved button's values for the audit.
            // The old-values half is discarded.
            var (_, newData) = AuditHelper.GetChanges<QuickButton>(new QuickButton(), button);

            await _auditService.LogAsync(
                AuditActionType.Create, 
                nameof(QuickButton), 
                button.Id.ToString(),
                details: _localizer.Get("QuickButton_Legacy_222"),
                newValues: newData
            );

            return button;
        }

        public async Task<QuickButton> CreateCategoryButtonAsync(int categoryId, string label, string? color)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Only an active button for the same category blocks creation. A soft-deleted one does
            // not. Both exception messages are plain keys.
            bool duplicateExists = await context.QuickButtons
                .AnyAsync(q => q.IsActive && q.CategoryId == categoryId);

            if (duplicateExists)
            {
                throw new InvalidOperationException("CategoryButtonAlreadyExists");
            }

            // The duplicate check runs first, so CategoryNotFound is thrown only when no active
            // button exists for that id.
            Category category = await context.Categories.FindAsync(categoryId)
                ?? throw new InvalidOperationException("CategoryNotFound");

            int maxOrder = await context.QuickButtons
                .MaxAsync(q => (int?)q.DisplayOrder) ?? 0;

            QuickButton button = new()
            {
                CategoryId = categoryId,
                Name = category.Name,
                Label = label,
                Color = color ?? "#2563eb",
                DisplayOrder = maxOrder + 1,
                IsActive = true
            };

            context.QuickButtons.Add(button);
            await context.SaveChangesAsync();

            var (_, newData) = AuditHelper.GetChanges<QuickButton>(new QuickButton(), button);

            await _auditService.LogAsync(
                AuditActionType.Create,
                nameof(QuickButton),
                button.Id.ToString(),
                details: "Created category quick button: " + category.Name,
                newValues: newData
            );

            // Category is set after saving and auditing, so the returned button carries its
            // category navigation.
            button.Category = category;
            return button;
        }

        public async Task<List<QuickButton>> CreateManyAsync(IReadOnlyCollection<QuickButton> buttons)
        {
            // Empty input returns an empty list without opening a context.
            if (buttons.Count == 0)
            {
                return new List<QuickButton>();
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            // The reads and the inserts share one transaction. If anything throws before
            // CommitAsync, disposing the transaction rolls it back.
            using var transaction = await context.Database.BeginTransactionAsync();

            var requestedProductIds = buttons
                .Select(button => button.ProductId)
                .Distinct()
                .ToList();

            var existingProductIds = await context.QuickButtons
                .Where(button => button.IsActive && requestedProductIds.Contains(button.ProductId))
                .Select(button => button.ProductId)
                .ToHashSetAsync();

            int maxOrder = await context.QuickButtons
                .MaxAsync(button => (int?)button.DisplayOrder) ?? 0;

            var createdButtons = new List<QuickButton>();

            // Only the first button for each ProductId is kept. Buttons whose product already has
            // an active button are skipped and are not returned. With a maximum order of 5, three
            // new buttons get 6, 7 and 8.
            foreach (var button in buttons.GroupBy(button => button.ProductId).Select(group => group.First()))
            {
                if (existingProductIds.Contains(button.ProductId))
                {
                    continue;
                }

                button.DisplayOrder = ++maxOrder;
                button.IsActive = true;
                context.QuickButtons.Add(button);
                createdButtons.Add(button);
            }

            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            // An audit failure is logged and swallowed, because the buttons are already committed
            // and are still returned.
            if (createdButtons.Count > 0)
            {
                try
                {
                    await _auditService.LogAsync(
                        AuditActionType.Create,
                        nameof(QuickButton),
                        "BATCH",
                        details: $"Created {createdButtons.Count} quick buttons in batch");
                }
                catch (Exception auditEx)
                {
                    Serilog.Log.Error(auditEx, "Quick buttons were created, but batch audit logging failed");
                }
            }

            return createdButtons;
        }

        public async Task<QuickButton> UpdateAsync(QuickButton button)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The old row is read untracked so that Update can attach the incoming instance
            // without a second tracked entity with the same key.
            var oldButton = await context.QuickButtons
                .AsNoTracking()
                .FirstOrDefaultAsync(b => b.Id == button.Id);

            // A missing id throws before anything is saved or audited.
            if (oldButton == null)
                throw new Exception("Button not found");

            var (oldValues, newValues) = AuditHelper.GetChanges<QuickButton>(oldButton, button);

            // Update marks the passed entity as modified, so its current values overwrite the
            // stored row.
            context.QuickButtons.Update(button);
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                AuditActionType.Update, 
                nameof(QuickButton), 
                button.Id.ToString(),
                details: _localizer.Get("QuickButton_Legacy_223"),
                oldValues: oldValues,
                newValues: newValues
            );

            return button;
        }

        public async Task<bool> DeleteAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // FindAsync returns a tracked entity, so clearing IsActive is saved. A button that is
            // already inactive still returns true and is audited again.
            var button = await context.QuickButtons.FindAsync(id);
            if (button == null) return false;

            button.IsActive = false;
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                AuditActionType.Delete, 
                nameof(QuickButton), 
                id.ToString(),
                details: _localizer.Get("QuickButton_Legacy_224")
            );

            return true;
        }

        public async Task ReorderAsync(List<int> orderedIds)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Every button is loaded, including inactive ones. Position i sets DisplayOrder to i +
            // 1, so [4, 9, 2] gives 4→1, 9→2 and 2→3. Unknown ids are ignored, unlisted buttons
            // keep their order, and for a repeated id the later position wins.
            var buttons = await context.QuickButtons.ToListAsync();

            for (int i = 0; i < orderedIds.Count; i++)
            {
                var b = buttons.FirstOrDefault(b => b.Id == orderedIds[i]);
                if (b != null) b.DisplayOrder = i + 1;
            }

            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                AuditActionType.Update, 
                nameof(QuickButton), 
                "BATCH",
                details: _localizer.Get("QuickButton_Legacy_225")
            );
        }
    }
}
