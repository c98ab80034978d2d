using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;

namespace JalneVik.Core.Entities
{
    /// <summary>
    /// تفصيلة داخل ملاحظة الصنف — ملاحظة ممتلئة (فيليه): لكل تفصيلة سعر وتكلفة خاصان بها.
    /// تُخزَّن كـ JSON داخل حقل الملاحظة (من غير جدول جديد يحتاج هجرة).
    /// التفصيلة بسعر صفر (جبن عادي) تظهر للموظف من غير ما تضيف على الفاتورة.
    /// </summary>
    public class NoteDetail
    {
        public string Text { get; set; } = string.Empty;
        public decimal Price { get; set; }
        public decimal Cost { get; set; }

        /// <summary>
        /// The display-only properties carry JsonIgnore so that only Text, Price and Cost are
        /// stored.
        /// </summary>
        [JsonIgnore]
        public bool HasPrice => Price > 0;

        [JsonIgnore]
        public string PriceValue => Price.ToString("0.##");

        [JsonIgnore]
        public string CostValue => Cost.ToString("0.##");

        [JsonIgnore]
        public string ProfitValue => (Price - Cost).ToString("0.##");

        /// <summary>
        /// Example: Price 5.50 gives "+5.5", and Price 0 gives an empty string. A zero or negative
        /// price shows nothing.
        /// </summary>
        [JsonIgnore]
        public string PriceText => Price > 0 ? $"+{Price.ToString("0.##")}" : string.Empty;

        /// <summary>يحوّل القائمة إلى JSON للتخزين — null لو فاضية.</summary>
        public static string? ToJson(IEnumerable<NoteDetail>? details)
        {
            // Details with blank text are dropped before saving. A null input stays null.
            var list = details?.Where(d => !string.IsNullOrWhiteSpace(d.Text)).ToList();
            // Returns null rather than "[]" when nothing is left, so an empty list is stored as no
            // value at all.
            return list is { Count: > 0 } ? JsonSerializer.Serialize(list) : null;
        }

        /// <summary>يفك JSON إلى قائمة — قائمة فاضية لو null/خطأ.</summary>
        public static List<NoteDetail> FromJson(string? json)
        {
            // A null or blank field, or malformed JSON, gives an empty list instead of throwing,
            // so a bad stored value never breaks reading the note.
            if (string.IsNullOrWhiteSpace(json)) return new List<NoteDetail>();
            try { return JsonSerializer.Deserialize<List<NoteDetail>>(json) ?? new List<NoteDetail>(); }
            catch { return new List<NoteDetail>(); }
        }
    }
}
