/*
 * Manages item notes and their category sections: listing, creating, updating and soft-deleting
 * them, each on a fresh context from the factory. Create and update first call NormalizeSections,
 * which trims and validates the note and rebuilds its sections, then reject text matching another
 * non-deleted note. Each successful write saves and then records an audit entry.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class ItemNoteService : IItemNoteService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public ItemNoteService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    public async Task<List<ItemNote>> GetAllAsync(bool includeInactive = false)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Results are untracked, so changing them saves nothing; deleted notes are always left
        // out, inactive ones unless includeInactive is true.
        return await context.ItemNotes.AsNoTracking()
            .Include(n => n.Sections)
            .Where(n => !n.IsDeleted && (includeInactive || n.IsActive))
            .OrderBy(n => n.DisplayOrder).ThenBy(n => n.Id)
            .ToListAsync();
    }

    public async Task<ItemNote> CreateAsync(ItemNote note)
    {
        // Runs before the duplicate check because it trims note.Text, so the check compares
        // trimmed text.
        var sections = NormalizeSections(note);
        using var context = await _contextFactory.CreateDbContextAsync();
        if (await context.ItemNotes.AnyAsync(n => !n.IsDeleted && n.Text == note.Text))
            throw new ArgumentException($"Item note '{note.Text}' already exists.");

        // Resetting the key lets the database assign a new one whatever the caller sent.
        note.Id = 0;
        note.IsDeleted = false;
        note.CreatedAt = DateTime.UtcNow;
        // The max includes deleted notes; on an empty table it is null, null + 1 stays null and
        // the order becomes 1, while a max of 4 gives 5.
        note.DisplayOrder = await context.ItemNotes.MaxAsync(n => (int?)n.DisplayOrder) + 1 ?? 1;
        note.Sections = sections;
        context.ItemNotes.Add(note);
        await context.SaveChangesAsync();
        // Logged after saving so note.Id holds the generated key.
        await _auditService.LogAsync(AuditActionType.Created, AuditTables.ItemNotes, note.Id.ToString(),
            $"Created item note '{note.Text}'");
        return note;
    }

    public async Task<ItemNote> UpdateAsync(ItemNote note)
    {
        var sections = NormalizeSections(note);
        using var context = await _contextFactory.CreateDbContextAsync();
        var existing = await context.ItemNotes.Include(n => n.Sections)
            .FirstOrDefaultAsync(n => n.Id == note.Id && !n.IsDeleted)
            ?? throw new ArgumentException("Item note not found.");
        if (await context.ItemNotes.AnyAsync(n => !n.IsDeleted && n.Id != note.Id && n.Text == note.Text))
            throw new ArgumentException($"Item note '{note.Text}' already exists.");
        existing.Text = note.Text;
        existing.Price = note.Price;
        existing.Cost = note.Cost;
        existing.IncludeAllItems = note.IncludeAllItems;
        existing.IsActive = note.IsActive;
        // Old section rows are removed so the saved set is the normalized list, not a merge with
        // it.
        context.ItemNoteSections.RemoveRange(existing.Sections);
        existing.Sections = sections;
        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Updated, AuditTables.ItemNotes, existing.Id.ToString(),
            $"Updated item note '{existing.Text}'");
        return existing;
    }

    public async Task DeleteAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // A missing or already deleted id is quietly ignored, and deletion only sets the flag.
        var note = await context.ItemNotes.FirstOrDefaultAsync(n => n.Id == id && !n.IsDeleted);
        if (note is not null)
        {
            note.IsDeleted = true;
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.Deleted, AuditTables.ItemNotes, id.ToString(),
                $"Deleted item note '{note.Text}'");
        }
    }

    private static List<ItemNoteSection> NormalizeSections(ItemNote note)
    {
        note.Text = note.Text?.Trim() ?? string.Empty;
        if (note.Text.Length == 0) throw new ArgumentException("Item note text is required.");
        if (note.Text.Length > 100) throw new ArgumentException("Item note text cannot exceed 100 characters.");
        if (note.Price < 0) throw new ArgumentException("Price cannot be negative.");
        if (note.Cost < 0) throw new ArgumentException("Cost cannot be negative.");
        // Negative category ids are dropped and duplicates collapse to one new section taking the
        // last entry's flag, so (3,false),(3,true) becomes a single excluded category 3.
        return (note.Sections ?? [])
            .Where(s => s.CategoryId >= 0)
            .GroupBy(s => s.CategoryId)
            .Select(g => new ItemNoteSection
            {
                CategoryId = g.Key,
                IsExcluded = g.Last().IsExcluded
            })
            .ToList();
    }
}
