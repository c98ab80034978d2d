/*
 * Saves one asset type from an edited copy: it validates names and options in memory, checks the
 * stored types for a duplicate name, then loads or creates the tracked type. It copies each
 * incoming field onto a tracked field, disposes of tracked fields that were not kept, and commits
 * everything in one SaveChangesAsync. The audit entry is written only after that commit.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;
public partial class ServicesCatalogService : IServicesCatalogService
{
    private readonly IDbContextFactory<JalneVikDbContext> dbContextFactory;
    private readonly IAuditLogService auditService;
    private readonly IAuthService authService;

    public async Task<AssetType> SaveTypeAsync(AssetType t)
    {
        PermissionGuard.RequirePermission(authService, "services.catalog.manage");
        var name = TrimRequiredName(t.Name, "sv.err.type_name_empty"); // شيل المسافات من البداية والنهاية

        // --- فحوصات الأسماء عشان ندخل "بيانات سليمة" بدون مسافات زايدة ---
        // بنشيل المسافات من البداية والنهاية لكل حقل، وبنجمع الأسماء عشان نشوف هل في تكرار جوه النوع نفسه
        var fieldNames = t.Fields.Select(f => (f.Name ?? "").Trim()).ToList();
        if (fieldNames.Any(n => n == "")) throw UserErrors.WithText(new ArgumentException("field-name-empty"), "sv.err.field_name_empty");
        // Names are compared lower-cased, so "Serial" and "serial" count as duplicates within one
        // type.
        if (fieldNames.Select(n => n.ToLowerInvariant()).Distinct().Count() != fieldNames.Count) throw UserErrors.WithText(new ArgumentException("duplicate field names"), "sv.err.field_dup_name");

        // فحوصات قبل ما نسجل: كل حقل "اختيار" لازم يكون فيه على الأقل قيمة واحدة اختيارية
        foreach (var f in t.Fields)
        {
            // "قائمة منسدلة" لازم يكون فيها خيارات (قيم جاهزة يختار منها الموظف)
            if (f.FieldType == AssetFieldType.Select && SplitDistinctLines(f.Options).Count == 0)
                throw UserErrors.WithText(new ArgumentException($"select field '{f.Name}' needs options"), "sv.err.select_needs_options", f.Name);
        }

        using var db = await dbContextFactory.CreateDbContextAsync();

        // فحص إن اسم النوع مش مكرر (نتجاهل النوع الحالي لو بنعدّل، ونتجاهل اللي محذوف)
        bool dupType = await db.AssetTypes.AnyAsync(x => !x.IsDeleted && x.Id != t.Id && x.Name == name);
        // A non-zero t.Id excludes the type itself, so renaming a type to its own name passes.
        if (dupType) throw UserErrors.WithText(new ArgumentException($"duplicate type name: {name}"), "sv.err.type_dup_name", name);

        // New types go to the end of the list: with stored sort orders 1..4 the new one gets 5,
        // and with no stored types the null maximum gives 0 + 1 = 1.
        var current = t.Id == 0
            ? new AssetType { CreatedAt = DateTime.UtcNow, SortOrder = (await db.AssetTypes.MaxAsync(x => (int?)x.SortOrder) ?? 0) + 1 }
            : await db.AssetTypes.Include(x => x.Fields).FirstOrDefaultAsync(x => x.Id == t.Id && !x.IsDeleted) ?? throw UserErrors.WithText(new ArgumentException("type not found"), "sv.err.type_not_found");
        // Only a new type is added; an existing one is already tracked with its fields because of
        // the Include.
        if (t.Id == 0) db.AssetTypes.Add(current);

        current.Name = name;
        current.IsActive = t.IsActive;

        int s = 0;
        var keepFieldIds = new HashSet<int>();  // الحقول اللي لسه موجودة في الواجهة بعد التعديل
        // بنمسح الخيارات القديمة كلها ونحط المجموعة الجديدة من الواجهة
        foreach (var f in t.Fields)
        {
            s++;
            // A non-zero field id that does not belong to this type's loaded fields is not
            // matched, so a new field is created instead.
            var field = f.Id == 0 ? null : current.Fields.FirstOrDefault(x => x.Id == f.Id);
            if (field == null) { field = new(); current.Fields.Add(field); }
            field!.Name = f.Name.Trim(); // نشيل المسافات من الاسم قبل الحفظ
            field.FieldType = f.FieldType;
            field.Options = f.FieldType == AssetFieldType.Select
                ? string.Join("|", SplitDistinctLines(f.Options))  // بنفصل القيم بـ | ونشيل المسافات الزايدة جوه كل قيمة
                : null; // النصوص والأرقام والتواريخ مفيهاش خيارات
            field.IsRequired = f.IsRequired;
            // The position in t.Fields becomes the stored order: the third incoming field gets
            // SortOrder 3.
            field.SortOrder = s;
            field.IsActive = f.IsActive;
            field.IsDeleted = false; // نلغي الحذف عشان لو الموظف غيّر رأيه وترك الحقل بعد ما حفظ

            // New fields still have Id 0 here, because ids are assigned only when changes are
            // saved.
            if (field.Id != 0) keepFieldIds.Add(field.Id);
        }

        // الحقول اللي شلناها من الواجهة: لو ليها قيم في التقارير (سجلاتها اتعبّت قبل كده) بنخليها غير فعّال بدل ما نمسحها عشان التقارير ماتقعش
        foreach (var dead in current.Fields.Where(f => f.Id != 0 && !keepFieldIds.Contains(f.Id)).ToList())
        {
            // Each field that is not kept costs one query against the stored order values.
            if (await db.ServiceOrderAssetValues.AnyAsync(v => v.AssetFieldId == dead.Id))
            {
                dead.IsActive = false; dead.IsDeleted = false;
            }
            else db.AssetFields.Remove(dead);
        }

        // Inserts, updates and removals are committed together, and EF Core fills the generated
        // ids that the audit call reads.
        await db.SaveChangesAsync();
        await auditService.LogAsync(t.Id == 0 ? AuditActionType.CatalogTypeAdded : AuditActionType.CatalogTypeUpdated, "AssetType", current.Id.ToString(), $"type {current.Name}");
        // بنرجع الحقول مرتبة زي ما هي متخزنة (مش بالترتيب اللي انحفظ فيها مع الخيارات)
        current.Fields = current.Fields.OrderBy(f => f.SortOrder).ToList();
        return current;
    }
}
