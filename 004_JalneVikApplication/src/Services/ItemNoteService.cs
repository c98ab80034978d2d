/*
 * Each public method opens and disposes its own context from the factory, so no tracked entities
 * outlive a call and calls share only the two injected services. Create and update first run
 * CleanSections, which trims the caller's text in place and throws before any database work. They
 * then check for a duplicate among non-deleted notes and save. The audit entry is written only
 * after the save succeeds. Deleted rows stay in the table, so every query filters on IsDeleted.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class ItemNoteService : IItemNoteService
{
    private readonly IDbContextFactory<JalneVikDbContext> ContextFactory;
    private readonly IAuditService AuditService;

    public ItemNoteService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService)
    {
        ContextFactory = contextFactory;
        AuditService = auditService;
    }

    public async Task<List<ItemNote>> GetAllAsync(bool includeInactive = false)
    {
        using var context = await ContextFactory.CreateDbContextAsync();
        // Results are untracked, so editing a returned note changes nothing until it is passed to
        // UpdateAsync; ThenBy Id keeps notes that share a DisplayOrder in a fixed order.
        var query = context.ItemNotes
            .AsNoTracking()
            .Include(n => n.Sections)
            .Where(n => !n.IsDeleted && (includeInactive || n.IsActive))
            .OrderBy(n => n.DisplayOrder)
            .ThenBy(n => n.Id);
        return await query.ToListAsync();
    }

    /// <summary>
    /// Validates the note and returns its sections with a real category
    /// (<c>CategoryId &gt;= 0</c>), one per category. The last duplicate entry
    /// per category wins.
    /// </summary>
    private static List<ItemNoteSection> CleanSections(ItemNote note)
    {
        // The length checks run on the trimmed text, so "  abc  " becomes "abc" with length 3, and
        // null or all-space text fails as empty.
        note.Text = note.Text?.Trim() ?? string.Empty;  
        if (note.Text.Length == 0)
        {
            throw UserErrors.WithText(
                new ArgumentException("يجب إدخال نص للملاحظة"),
                "يجب إدخال نص للملاحظة");
        }

        if (note.Text.Length > 100)
        {
            throw UserErrors.WithText(
                new ArgumentException("لا يمكن أن يتجاوز نص الملاحظة 100 حرف"),
                "لا يمكن أن يتجاوز نص الملاحظة 100 حرف");
        }

        // Zero is accepted; only negative price or cost is rejected.
        if (note.Price < 0)
        {
            throw UserErrors.WithText(
                new ArgumentException("يجب أن يكون سعر الملاحظة موجباً"),
                "يجب أن يكون سعر الملاحظة موجباً");
        }

        if (note.Cost < 0)
        {
            throw UserErrors.WithText(
                new ArgumentException("يجب أن تكون تكلفة الملاحظة موجبة"),
                "يجب أن تكون تكلفة الملاحظة موجبة");
        }

        // Fresh section objects are built, so only CategoryId and IsExcluded carry over from the
        // input. For example, (2,false), (2,true), (-1,false) yields one section (2,true).
        return (note.Sections ?? new List<ItemNoteSection>())
            .Where(s => s.CategoryId >= 0)
            .GroupBy(s => s.CategoryId)
            .Select(g => new ItemNoteSection
            {
                CategoryId = g.Key,
                IsExcluded = g.Last().IsExcluded
            })
            .ToList();
    }

    public async Task<ItemNote> CreateAsync(ItemNote note)
    {
        var sections = CleanSections(note);
        using var context = await ContextFactory.CreateDbContextAsync();

        // The trimmed text is compared in the database, so case sensitivity follows the database
        // collation.
        var dup = await context.ItemNotes.AnyAsync(n =>
            !n.IsDeleted && n.Text == note.Text);
        if (dup)
        {
            throw UserErrors.WithText(
                new ArgumentException($"توجد ملاحظة بالنص '{note.Text}' بالفعل"),
                "توجد ملاحظة بالنص {0} بالفعل",
                note.Text);
        }

        // Resetting Id lets the database assign a new key, even if the caller passed an existing
        // note.
        note.Id = 0;
        note.IsDeleted = false;
        note.CreatedAt = DateTime.UtcNow;

        // The maximum includes deleted rows, so their order numbers are not reused. The nullable
        // cast makes an empty table give null instead of throwing, so the first note gets 1 and a
        // maximum of 7 gives 8.
        var maxOrder = await context.ItemNotes
            .MaxAsync(n => (int?)n.DisplayOrder);
        note.DisplayOrder = (maxOrder ?? 0) + 1;

        note.Sections = sections;
        context.ItemNotes.Add(note);
        // The save fills note.Id, which the audit entry below uses.
        await context.SaveChangesAsync();

        await AuditService.LogAsync(
            AuditActionType.ItemNoteCreated,
            "ItemNote",
            note.Id.ToString(),
            $"تم إنشاء الملاحظة '{note.Text}'");

        return note;
    }

    public async Task<ItemNote> UpdateAsync(ItemNote note)
    {
        var sections = CleanSections(note);
        using var context = await ContextFactory.CreateDbContextAsync();

        // The note is loaded tracked and with its sections, so the copied fields and the section
        // replacement are saved together.
        var existing = await context.ItemNotes
            .Include(n => n.Sections)
            .FirstOrDefaultAsync(n => n.Id == note.Id && !n.IsDeleted);
        if (existing is null)
        {
            throw UserErrors.WithText(
                new ArgumentException("لم يتم العثور على الملاحونة الخاصة بك"),
                "لم يتم العثور على الملاحونة الخاصة بك");
        }

        // The note's own Id is excluded, so saving it with unchanged text is not a duplicate.
        var dup = await context.ItemNotes.AnyAsync(n =>
            !n.IsDeleted && n.Id != note.Id && n.Text == note.Text);
        if (dup)
        {
            throw UserErrors.WithText(
                new ArgumentException($"توجد ملاحظة بالنص '{note.Text}' بالفعل"),
                "توجد ملاحظة بالنص {0} بالفعل",
                note.Text);
        }

        // DisplayOrder, CreatedAt and IsDeleted are not copied and keep their stored values.
        existing.Text = note.Text;
        existing.Price = note.Price;
        existing.Cost = note.Cost;
        existing.IncludeAllItems = note.IncludeAllItems;
        existing.IsActive = note.IsActive;

        // The old section rows are deleted and the cleaned ones are inserted in the same
        // SaveChanges.
        context.ItemNoteSections.RemoveRange(existing.Sections);
        existing.Sections = sections;

        await context.SaveChangesAsync();

        await AuditService.LogAsync(
            AuditActionType.ItemNoteUpdated,
            "ItemNote",
            existing.Id.ToString(),
            $"تم تحديث الملاحظة '{existing.Text}'");

        return existing;
    }

    public async Task DeleteAsync(int id)
    {
        using var context = await ContextFactory.CreateDbContextAsync();
        var note = await context.ItemNotes.FirstOrDefaultAsync(n =>
            n.Id == id && !n.IsDeleted);
        // An unknown or already deleted id returns without an audit entry, so a repeated delete
        // does nothing.
        if (note is null)
            return;

        // The row is kept but is hidden from listing and duplicate checks, so its text can be used
        // again.
        note.IsDeleted = true;
        await context.SaveChangesAsync();

        await AuditService.LogAsync(
            AuditActionType.ItemNoteDeleted,
            "ItemNote",
            id.ToString(),
            $"تم حذف الملاحظة '{note.Text}'");
    }
}
