using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneVik.Core.Entities
{
    /// <summary>
    /// ملاحظة مُعدّة مسبقاً يبعت بها الموظف ضمن طلب الصنف (جيد، قليل السكر، بدون،
    /// إكسترا، سخّن…) فيظهر نصها في الفاتورة والمطبخ.
    ///
    /// مرن مثل المحطات: تُسند لكل الأصناف ثم تُستثنى قطاعات (إضافة قطاع = سطر)،
    /// أو العكس. قطاع واحد فقط (الرئيسي، CategoryId = 0) يعني «كل الأصناف».
    /// وقابلة للإيقاف (IsActive) والحذف الناعم لتبقى في سجلات الفواتير.
    /// </summary>
    public class ItemNote
    {
        public int Id { get; set; }
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// ثمن الملاحظة: إضافة للسعر وتذكرة تحضير المطبخ أيضاً.
        /// مثال: «أسود +5 جنيه». والتكلفة تدخل في حساب الربح فقط.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>تكلفة الملاحظة (للربح فقط، لا تؤثر في السعر).</summary>
        public decimal Cost { get; set; }

        public int DisplayOrder { get; set; }
        public bool IncludeAllItems { get; set; } = true;
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public ICollection<ItemNoteSection> Sections { get; set; } = new List<ItemNoteSection>();

        /// <summary>هل تُطبَّق الملاحظة على هذا القطاع — نفس منطق المحطات.</summary>
        public bool AppliesTo(int? categoryId, IReadOnlyDictionary<int, int?> parentOf)
        {
            // With no category, only the root row (CategoryId 0) decides; when there is no such
            // row, IncludeAllItems decides.
            if (categoryId == null)
                return (!Sections.FirstOrDefault(i => i.CategoryId == 0)?.IsExcluded) ?? IncludeAllItems;

            var current = categoryId;
            // Walks up the parent chain, so the nearest explicit row wins. Depth is capped at 64
            // so a cycle in parentOf cannot loop forever.
            for (int depth = 0; current != null && depth < 64; depth++)
            {
                // FirstOrDefault means that if a category has two rows, the first one in the
                // collection wins.
                var hit = Sections.FirstOrDefault(i => i.CategoryId == current.Value);
                if (hit != null) return !hit.IsExcluded;
                // A category missing from parentOf ends the walk, and IncludeAllItems is used.
                current = parentOf.TryGetValue(current.Value, out var p) ? p : null;
            }
            // Reached when no ancestor has a row, or when the 64-step cap is hit.
            return IncludeAllItems;
        }
    }

    /// <summary>قطاع (قسم أعلى) ضمن ملاحظة — نفس CategoryId = 0 للقطاع الرئيسي.</summary>
    public class ItemNoteSection
    {
        public int Id { get; set; }
        public int ItemNoteId { get; set; }
        public int CategoryId { get; set; }
        public bool IsExcluded { get; set; }

        public ItemNoteSection() { }
    }
}
