/*
 * Stores item notes (a short text with price, cost and per-category sections) through Entity
 * Framework Core, opening a fresh context from the factory for each call. Create and update both
 * validate the input with NormalizeSections and reject text already used by another non-deleted
 * note before saving. Every successful write is followed by an audit entry. Deletion only sets
 * IsDeleted, and all reads and duplicate checks skip those rows.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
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
            await using var context = await _contextFactory.CreateDbContextAsync();
            // The results are read without tracking because the context is disposed on return.
            // Deleted notes never appear, inactive ones only with includeInactive, and Id breaks
            // ties in DisplayOrder.
            return await context.ItemNotes.AsNoTracking()
                .Include(n => n.Sections)
                .Where(n => !n.IsDeleted && (includeInactive || n.IsActive))
                .OrderBy(n => n.DisplayOrder).ThenBy(n => n.Id)
                .ToListAsync();
        }

        /// <summary>
        /// This trims note.Text on the caller's own object, so the saved and compared text is the
        /// trimmed one. Invalid text, price or cost throws ArgumentException before any database
        /// work.
        /// </summary>
        private static List<ItemNoteSection> NormalizeSections(ItemNote note)
        {
            note.Text = note.Text?.Trim() ?? string.Empty;
            if (note.Text.Length == 0)
                throw new ArgumentException("O texto da nota é obrigatório.");
            if (note.Text.Length > 100)
                throw new ArgumentException("O texto da nota deve ter no máximo 100 caracteres.");
            if (note.Price < 0m)
                throw new ArgumentException("O preço não pode ser negativo.");
            if (note.Cost < 0m)
                throw new ArgumentException("O custo não pode ser negativo.");

            // A null Sections gives an empty list. Negative CategoryId entries are dropped and
            // each category keeps one new section taking the last IsExcluded, e.g.
            // [{3,false},{3,true},{-1,true}] becomes [{3,true}].
            return (note.Sections ?? new List<ItemNoteSection>())
                .Where(s => s.CategoryId >= 0)
                .GroupBy(s => s.CategoryId)
                .Select(g => new ItemNoteSection { CategoryId = g.Key, IsExcluded = g.Last().IsExcluded })
                .ToList();
        }

        public async Task<ItemNote> CreateAsync(ItemNote note)
        {
            var sections = NormalizeSections(note);

            await using var context = await _contextFactory.CreateDbContextAsync();
            if (await context.ItemNotes.AnyAsync(n => !n.IsDeleted && n.Text == note.Text))
                throw new ArgumentException($"'{note.Text}' já existe no sistema!");

            // Id is reset to 0 so the database assigns the key.
            note.Id = 0;
            note.IsDeleted = false;
            note.CreatedAt = DateTime.UtcNow;

            // Se for a primeira vez (o banco estiver vazio), começa do 1. Se não, soma mais 1!
            note.DisplayOrder = await context.ItemNotes.MaxAsync(n => (int?)n.DisplayOrder) + 1 ?? 1;

            // The Id set by the database is only available after SaveChangesAsync, which is why
            // the audit entry comes after the save.
            note.Sections = sections;
            context.ItemNotes.Add(note);
            await context.SaveChangesAsync();

            await _auditService.LogAsync(AuditActionType.ItemNoteCreated, "ItemNote", note.Id.ToString(), $"Nota de item '{note.Text}' criada.");
            return note;
        }

        public async Task<ItemNote> UpdateAsync(ItemNote note)
        {
            var sections = NormalizeSections(note);

            await using var context = await _contextFactory.CreateDbContextAsync();
            // Sections are loaded here so RemoveRange below can delete the stored rows.
            var existingNote = await context.ItemNotes.Include(n => n.Sections).FirstOrDefaultAsync(n => n.Id == note.Id && !n.IsDeleted);
            if (existingNote == null)
                throw new ArgumentException("A nota que você está tentando alterar não existe mais.");

            // The note's own Id is excluded, so saving with unchanged text is not a conflict.
            if (await context.ItemNotes.AnyAsync(n => !n.IsDeleted && n.Id != note.Id && n.Text == note.Text))
                throw new ArgumentException($"'{note.Text}' já existe no sistema!");

            // DisplayOrder and CreatedAt are not copied and keep their stored values.
            existingNote.Text = note.Text;
            existingNote.Price = note.Price;
            existingNote.Cost = note.Cost;
            existingNote.IncludeAllItems = note.IncludeAllItems;
            existingNote.IsActive = note.IsActive;

            // The old section rows are deleted and the normalized set is inserted in the same
            // SaveChangesAsync.
            context.ItemNoteSections.RemoveRange(existingNote.Sections);
            existingNote.Sections = sections;

            await context.SaveChangesAsync();

            await _auditService.LogAsync(AuditActionType.ItemNoteUpdated, "ItemNote", existingNote.Id.ToString(), $"Nota de item '{existingNote.Text}' atualizada.");
            return existingNote;
        }

        public async Task DeleteAsync(int id)
        {
            await using var context = await _contextFactory.CreateDbContextAsync();
            // An unknown or already deleted id does nothing and writes no audit entry.
            var note = await context.ItemNotes.FirstOrDefaultAsync(n => n.Id == id && !n.IsDeleted);
            if (note != null)
            {
                note.IsDeleted = true;
                await context.SaveChangesAsync();
                await _auditService.LogAsync(AuditActionType.ItemNoteDeleted, "ItemNote", id.ToString(), $"Nota de item '{note.Text}' excluída.");
            }
        }
    }
}
