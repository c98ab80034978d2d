/*
 * Decides whether an item note applies to a category. AppliesTo checks section rules on the
 * category, then on each ancestor through parentOf; the nearest rule wins, and IncludeAllItems
 * applies when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneVik.Core.Entities;

public class ItemNote
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public decimal Cost { get; set; }
    public bool IncludeAllItems { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public int DisplayOrder { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }

    public ICollection<ItemNoteSection> Sections { get; set; } = new List<ItemNoteSection>();

    public bool AppliesTo(int? categoryId, IReadOnlyDictionary<int, int?> parentOf)
    {
        if (!categoryId.HasValue)
        {
            // Items without a category match the section whose CategoryId is 0.
            var uncategorized = Sections.FirstOrDefault(s => s.CategoryId == 0);
            return uncategorized is null ? IncludeAllItems : !uncategorized.IsExcluded;
        }

        int? current = categoryId;
        // The 64-step cap ends the walk if parentOf holds a cycle. Example: category 5 has no
        // section, its parent is 2, and an excluded section on 2 gives false.
        for (var depth = 0; current.HasValue && depth < 64; depth++)
        {
            var section = Sections.FirstOrDefault(s => s.CategoryId == current.Value);
            if (section is not null) return !section.IsExcluded;
            current = parentOf.TryGetValue(current.Value, out var parent) ? parent : null;
        }
        return IncludeAllItems;
    }
}
