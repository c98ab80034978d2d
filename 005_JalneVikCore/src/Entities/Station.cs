using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneVik.Core.Entities
{
    /// <summary>
    /// محطة تحضير في الفرع: عكسية على الأقسام (أكلات…) وليست قطاعاً —
    /// كل صنف يبقى في قطاعه الطبيعي ثم نختار من تشغلها: محطة السلطات
    /// مثلاً تتلقى قطاعات السلطات والعصائر والمعجنات مجتمعة. كل محطة
    /// تطبع فواتيرها المغلقة إلى طابعتها بلغتها مع نسخة الفاتورة المعتادة.
    ///
    /// مرنة: ببساطة بالأقسام «المسموح» (وضع افتراضي)، أو «ممنوع» بالتعطيل
    /// (الصنف الثابت محظور من محطة /بار، والصنف المتنقل يذهب لجميع المحطات).
    /// القطاعات لا يتكرار فيها قسم، فيسند الصنف إلى أول محطة تطابقه بحسب
    /// ترتيب المحطات.
    /// </summary>
    public class Station
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? PrinterIp { get; set; }
        /// <summary>
        /// 9100 is the default port for raw TCP printing to network printers.
        /// </summary>
        public int PrinterPort { get; set; } = 9100;
        public int PaperWidthMm { get; set; } = 80;

        /// <summary>
        /// <c>true</c> = كل الأقسام افتراضياً (وضع تعطيل): الأقسام المُضافة تُستثنى.
        /// </summary>
        public bool IncludeAllItems { get; set; }

        /// <summary>
        /// <c>true</c> = هذه المحطة تستخدم تذكرتها الخاصة من الإعدادات،
        /// <c>false</c> = تتبع تذكرة المحطة الرئيسية.
        /// </summary>
        public bool UseCustomTicket { get; set; }

        /// <summary>
        /// JSON بآخر إعدادات تذكرة خاصة اتحفظت لهذه المحطة. السيرفر بس يستخدمها
        /// (لو اليوزر عايز يرجع يعدل) وما يبعتش آخر إعدادات السطح المكتب.
        /// </summary>
        public string? TicketOptionsJson { get; set; }

        /// <summary>en / ar / fr — اللغة التي تُطبع بها فواتير المحطة.</summary>
        public string? PrintLanguage { get; set; }

        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; } = true;
        public bool IsDeleted { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public ICollection<StationItem> Items { get; set; } = new List<StationItem>();

        /// <summary>
        /// هل تشمل هذه المحطة قسماً، بالمرور على سلسلته الأعلى (الأكثر تحديداً
        /// ثم الرئيسي CategoryId = 0، و ثم القطاع الابن يرث). قسم بلا أب
        /// أعلل فقط بالمفتاح الرئيسي.
        /// </summary>
        public bool Covers(int? categoryId, IReadOnlyDictionary<int, int?> parentOf)
        {
            // Same resolution rules as ItemNote.AppliesTo. Any change to the category walk should
            // be made in both places.
            if (categoryId == null)
                return (!Items.FirstOrDefault(i => i.CategoryId == 0)?.IsExcluded) ?? IncludeAllItems;

            var current = categoryId;
            // Most specific first: a row for the category itself overrides rows on its parents and
            // on the root. The loop is capped at 64 steps against a cycle in parentOf.
            for (int depth = 0; current != null && depth < 64; depth++)
            {
                // IsExcluded true blocks the category and everything under it, unless a nearer row
                // includes it again.
                var hit = Items.FirstOrDefault(i => i.CategoryId == current.Value);
                if (hit != null) return !hit.IsExcluded;
                current = parentOf.TryGetValue(current.Value, out var p) ? p : null;
            }
            // Reached when no ancestor has a row. With IncludeAllItems false, the station covers
            // nothing that has no row in its chain.
            return IncludeAllItems;
        }
    }

    /// <summary>قطاع (قسم أعلى) تشمله محطة — نفس CategoryId = 0 للقطاع الرئيسي.</summary>
    public class StationItem
    {
        public int Id { get; set; }
        public int StationId { get; set; }

        /// <summary>
        /// في وضع الإضافة: القطاع الذي تشمله المحطة. في وضع التعطيل:
        /// القطاع الثابت المحظور من المحطة (<c>IsExcluded = true</c>).
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// <c>false</c> (افتراضي) = القطاع مشمول في هذه المحطة.
        /// <c>true</c> = القطاع محظور عن المحطة (مستخدم فقط مع
        /// <see cref="Station.IncludeAllItems"/> = <c>true</c>).
        /// </summary>
        public bool IsExcluded { get; set; }
    }
}
