using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.DTOs;

/// <summary>
/// نموذج عرض لسجل التدقيق (Audit Log) مناسب لواجهة "النشاط والتغييرات".
/// لا يعرض الـ JSON الخام كما هو، بل يحوله إلى نص عربي واضح ومرتب.
/// </summary>
public class AuditLogListItemDto : IActivityLogEntry
{
    public int Id { get; set; }
    public DateTime Timestamp { get; set; }
    /// <summary>الاسم الكامل للمستخدم الذي نفذ العملية (أو اسم الـ login إن لم يتوفر)</summary>
    public string UserFullName { get; set; } = string.Empty;
    /// <summary>وصف ودود للعملية — مثلاً "تعديل الكمية من 100 إلى 95"</summary>
    public string ActionDescription { get; set; } = string.Empty;
    // ── IActivityLogEntry — خصائص العرض المشتركة عبر شاشات النشاط كافة ──
    /// <summary>اسم الكيان المتأثر بالعملية (منتج/عميل/فاتورة/...) — يظهر بوضوح في شاشة النشاط.</summary>
    public string EntityName { get; set; } = string.Empty;
    /// <summary>المفتاح العام للأيقونة المعتمدة لهذا النوع من العمليات.</summary>
    public string IconKey { get; set; } = oa.ud.DL();
    /// <summary>عائلة اللون المعتمدة لهذا النوع من العمليات.</summary>
    public string ColorKey { get; set; } = oa.ud.db();
    /// <summary>معرف الكيان المتأثر كنص حر — قد يكون رقماً أو كوداً أو بريداً إلكترونياً حسب نوع الكيان
    /// (مثلاً "42" لمنتج، "user@mail.example" لعضو في فريق العمل).</summary>
    public string EntityId { get; set; } = string.Empty;
    public AuditActionType ActionType { get; set; }
    /// <summary>
    /// DetailsSnapshot starts empty, not null, while HasDetails starts true on its own; nothing
    /// here ties the two, so whoever fills an empty snapshot must clear HasDetails.
    /// </summary>
    public string DetailsSnapshot { get; set; } = string.Empty;
    public string? Notes { get; set; }
    /// <summary>هل يوجد تفاصيل إضافية (changedFields, prev/new?) يمكن استعراضها</summary>
    public bool HasDetails { get; set; } = true;

    // ── IActivityLogEntry ─────────────────────────────────────────────────────
    DateTime IActivityLogEntry.ActivityTimestamp => Timestamp;
    /// <summary>
    /// Explicit implementation hides the Activity* members from code holding this DTO type, and
    /// maps them onto the properties above, so renaming those properties only touches these lines.
    /// </summary>
    string IActivityLogEntry.ActivityDescription => ActionDescription;
    string IActivityLogEntry.ActivityUserName => UserFullName;
    string IActivityLogEntry.ActivityIcon => IconKey;
    string IActivityLogEntry.ActivityColorKey => ColorKey;
    /// <summary>
    /// Notes is the only nullable display field, and a null passes straight through to the shared
    /// activity screens.
    /// </summary>
    string? IActivityLogEntry.ActivityNotes => Notes;
}
