/*
 * Describes to Entity Framework Core the table layout of a set of entities for a migration bound
 * to JalneVikDbContext, covering parts, services and their options, orders with their items,
 * payments, history and field values, plus statuses, settings, device types, custom fields and
 * branch features. Each private static helper takes a non-generic EntityTypeBuilder and,
 * addressing every property by the name returned from ModelStrings, declares its CLR type, column
 * type, nullability and length limits, then the primary key, indexes and table name. The helpers
 * share no state and only change the builder passed in.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261107093121_AddServiceParts")]
    public partial class AddServiceParts : Migration
    {
        /// <summary>
        /// Configures a part row. Id is the integer primary key that the database fills in on
        /// insert. BranchId, PartId and ReorderLevel are nullable ints, so a part can exist without
        /// them, while CategoryId is a plain int and therefore always needs a value. BranchId,
        /// CategoryId and PartId are each indexed on their own.
        /// </summary>
        private static void ConfigurePart(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.BranchId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Color()).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.CategoryId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Description()).HasColumnType(ModelStrings.TextType());
            // A bool is stored under the integer column type, and every bool in this class follows
            // that pattern, so queries against the raw table see numbers rather than a boolean
            // type.
            b.Property<bool>(ModelStrings.IsActive()).HasColumnType(ModelStrings.IntegerType());
            // IsRequired makes Code and Name non-nullable text. No HasMaxLength is declared on any
            // string in this builder, so none of them carries a length limit in the model.
            b.Property<string>(ModelStrings.Code()).IsRequired().HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Notes()).HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Unit()).HasColumnType(ModelStrings.TextType());
            b.Property<int?>(ModelStrings.PartId()).HasColumnType(ModelStrings.IntegerType());
            // SalePrice and PurchasePrice are non-nullable decimals under the decimal column type,
            // so a part never has a null price.
            b.Property<decimal>(ModelStrings.SalePrice()).HasColumnType(ModelStrings.DecimalType());
            b.Property<int?>(ModelStrings.ReorderLevel()).HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.PurchasePrice()).HasColumnType(ModelStrings.DecimalType());
            // The key names the same property as the first line, so Id serves both as the
            // generated value and as the primary key.
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.BranchId());
            b.HasIndex(ModelStrings.CategoryId());
            b.HasIndex(ModelStrings.PartId());
            b.ToTable(ModelStrings.PartsTable());
        }

        /// <summary>
        /// Configures a service row with a 150-character required Name, non-nullable Price and
        /// Cost, an integer DurationMinutes and an optional WarrantyDays. Only BranchId is indexed.
        /// </summary>
        private static void ConfigureService(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.BranchId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.DurationMinutes()).HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.Cost()).HasColumnType(ModelStrings.DecimalType());
            // A DateTime is stored under the text column type, and every date and time property in
            // this class follows that pattern, so ordering and comparison in the database work on
            // the stored text form.
            b.Property<DateTime>(ModelStrings.CreatedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<int?>(ModelStrings.WarrantyDays()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsActive()).HasColumnType(ModelStrings.IntegerType());
            // IsActive and IsDeleted are separate flags, so a row can be inactive without being
            // deleted and the other way round.
            b.Property<bool>(ModelStrings.IsDeleted()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(150).HasColumnType(ModelStrings.TextType());
            b.Property<decimal>(ModelStrings.Price()).HasColumnType(ModelStrings.DecimalType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.BranchId());
            b.ToTable(ModelStrings.ServicesTable());
        }

        /// <summary>
        /// Configures a named, priced option that belongs to a service through the required,
        /// indexed ServiceId. SortOrder is a non-nullable int, so every option carries an explicit
        /// position.
        /// </summary>
        private static void ConfigureServiceOption(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(150).HasColumnType(ModelStrings.TextType());
            b.Property<decimal>(ModelStrings.Price()).HasColumnType(ModelStrings.DecimalType());
            b.Property<int>(ModelStrings.ServiceId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.SortOrder()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.ServiceId());
            b.ToTable(ModelStrings.ServiceOptionsTable());
        }

        /// <summary>
        /// Configures the rows that attach a part and a quantity to a service option. Both PartId
        /// and ServiceOptionId are required and indexed separately, and no unique index covers the
        /// pair, so the same part may be listed twice for one option.
        /// </summary>
        private static void ConfigureServiceOptionPart(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.PartId()).HasColumnType(ModelStrings.IntegerType());
            // Quantity uses QuantityType rather than DecimalType, unlike OrderItem, so changing
            // one of these column types does not change the other.
            b.Property<decimal>(ModelStrings.Quantity()).HasColumnType(ModelStrings.QuantityType());
            b.Property<int>(ModelStrings.ServiceOptionId()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.PartId());
            b.HasIndex(ModelStrings.ServiceOptionId());
            b.ToTable(ModelStrings.ServiceOptionPartsTable());
        }

        /// <summary>
        /// Configures an order row. Customer, device, technician, warehouse, due date, priority and
        /// completion and delivery times are all nullable, while CreatedAt, StatusId, OrderNumber,
        /// TotalAmount and RowVersion are required. Six columns are indexed, and only the
        /// OrderNumber index is unique.
        /// </summary>
        private static void ConfigureOrder(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.CustomerId()).HasColumnType(ModelStrings.IntegerType());
            // ContactPhone is optional text limited to 100 characters, and ProblemDescription
            // below is optional text limited to 2000.
            b.Property<string>(ModelStrings.ContactPhone()).HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.Property<DateTime?>(ModelStrings.DueDate()).HasColumnType(ModelStrings.TextType());
            b.Property<DateTime>(ModelStrings.CreatedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<int?>(ModelStrings.EstimatedDays()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.DeviceId()).HasColumnType(ModelStrings.IntegerType());
            // As a concurrency token, RowVersion's original value is included in the WHERE clause
            // of the UPDATE and DELETE statements that Entity Framework generates. If another
            // writer has changed it, no row matches and SaveChanges throws
            // DbUpdateConcurrencyException. No value generation is set on it in this builder.
            b.Property<int>(ModelStrings.RowVersion()).IsConcurrencyToken().HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.TechnicianId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.ProblemDescription()).HasMaxLength(2000).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.OrderNumber()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.Priority()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.StatusId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<DateTime?>(ModelStrings.CompletedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<decimal>(ModelStrings.TotalAmount()).HasColumnType(ModelStrings.DecimalType());
            b.Property<DateTime?>(ModelStrings.DeliveredAt()).HasColumnType(ModelStrings.TextType());
            b.Property<int?>(ModelStrings.WarehouseId()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.CustomerId());
            b.HasIndex(ModelStrings.DeviceId());
            b.HasIndex(ModelStrings.TechnicianId());
            // The unique index rejects a second order that reuses an OrderNumber. For example,
            // after order 1001 is inserted, another insert with 1001 fails.
            b.HasIndex(ModelStrings.OrderNumber()).IsUnique();
            b.HasIndex(ModelStrings.StatusId());
            b.HasIndex(ModelStrings.WarehouseId());
            b.ToTable(ModelStrings.OrdersTable());
        }

        /// <summary>
        /// Configures a label and value captured for an order. Label is required up to 100
        /// characters and Value is required up to 500. CustomFieldId is nullable, so a value can
        /// stay with its order without a custom field link, and OrderId is required. Both ids are
        /// indexed.
        /// </summary>
        private static void ConfigureOrderFieldValue(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.CustomFieldId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Label()).IsRequired().HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.OrderId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.SortOrder()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Value()).IsRequired().HasMaxLength(500).HasColumnType(ModelStrings.TextType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.CustomFieldId());
            b.HasIndex(ModelStrings.OrderId());
            b.ToTable(ModelStrings.OrderFieldValuesTable());
        }

        /// <summary>
        /// Configures an entry in an order's change log. Action is required up to 100 characters,
        /// while Note (500), UserName (100), StatusId and UserId are optional. OrderId and StatusId
        /// are indexed for lookups by order and by status.
        /// </summary>
        private static void ConfigureOrderHistory(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<DateTime>(ModelStrings.ChangedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Note()).HasMaxLength(500).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.OrderId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.StatusId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Action()).IsRequired().HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            // UserId and UserName are stored side by side, so an entry keeps its name text even
            // when UserId is null.
            b.Property<int?>(ModelStrings.UserId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.UserName()).HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.OrderId());
            b.HasIndex(ModelStrings.StatusId());
            b.ToTable(ModelStrings.OrderHistoryTable());
        }

        /// <summary>
        /// Configures an order line. OrderId is required, while PartId, ServiceId, InventoryItemId
        /// and WarehouseId are nullable, so a line can point at any of them or at none and rely
        /// only on its required Name of up to 200 characters. All five ids are indexed.
        /// </summary>
        private static void ConfigureOrderItem(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.Discount()).HasColumnType(ModelStrings.DecimalType());
            b.Property<int?>(ModelStrings.InventoryItemId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.UnitCost()).HasColumnType(ModelStrings.DecimalType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(200).HasColumnType(ModelStrings.TextType());
            b.Property<int?>(ModelStrings.PartId()).HasColumnType(ModelStrings.IntegerType());
            // Here Quantity uses DecimalType, not QuantityType as in ServicePart and
            // ServiceOptionPart.
            b.Property<decimal>(ModelStrings.Quantity()).HasColumnType(ModelStrings.DecimalType());
            b.Property<int?>(ModelStrings.ServiceId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.OrderId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.UnitPrice()).HasColumnType(ModelStrings.DecimalType());
            // LineTotal is its own stored decimal column. No computed-column rule is declared
            // here, so the table keeps whatever value is written, independent of Quantity,
            // UnitPrice and Discount.
            b.Property<decimal>(ModelStrings.LineTotal()).HasColumnType(ModelStrings.DecimalType());
            b.Property<int?>(ModelStrings.WarehouseId()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.InventoryItemId());
            b.HasIndex(ModelStrings.PartId());
            b.HasIndex(ModelStrings.ServiceId());
            b.HasIndex(ModelStrings.OrderId());
            b.HasIndex(ModelStrings.WarehouseId());
            b.ToTable(ModelStrings.OrderItemsTable());
        }

        /// <summary>
        /// Configures a payment against a required, indexed OrderId, with a non-nullable Amount and
        /// PaidAt, an optional Note up to 500 characters and optional user fields. Several payments
        /// may share one order.
        /// </summary>
        private static void ConfigurePayment(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.Amount()).HasColumnType(ModelStrings.DecimalType());
            b.Property<DateTime>(ModelStrings.PaidAt()).HasColumnType(ModelStrings.TextType());
            // PaymentMethod is stored as a non-nullable integer.
            b.Property<int>(ModelStrings.PaymentMethod()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Note()).HasMaxLength(500).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.OrderId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int?>(ModelStrings.UserId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.UserName()).HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.OrderId());
            b.ToTable(ModelStrings.PaymentsTable());
        }

        /// <summary>
        /// Configures an order status with a required Name up to 100 characters and a Color,
        /// several flags and a SortOrder. Apart from the primary key no index is declared, so
        /// nothing in this model prevents two statuses from both having IsDefault set.
        /// </summary>
        private static void ConfigureOrderStatus(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            // Color is required and limited to 9 characters, so a 10-character value exceeds the
            // declared limit.
            b.Property<string>(ModelStrings.Color()).IsRequired().HasMaxLength(9).HasColumnType(ModelStrings.TextType());
            b.Property<DateTime>(ModelStrings.CreatedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<bool>(ModelStrings.IsFinal()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsActive()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsDefault()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsDeleted()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.SortOrder()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.ToTable(ModelStrings.OrderStatusesTable());
        }

        /// <summary>
        /// Configures the rows that attach a part and a quantity directly to a service, in the same
        /// shape as ServiceOptionPart. Both ids are required and indexed separately, with no
        /// uniqueness on the pair.
        /// </summary>
        private static void ConfigureServicePart(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.PartId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<decimal>(ModelStrings.Quantity()).HasColumnType(ModelStrings.QuantityType());
            b.Property<int>(ModelStrings.ServiceId()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.HasIndex(ModelStrings.PartId());
            b.HasIndex(ModelStrings.ServiceId());
            b.ToTable(ModelStrings.ServicePartsTable());
        }

        /// <summary>
        /// Configures a setting row whose Group, Key and Value are all required text without length
        /// limits.
        /// </summary>
        private static void ConfigureSetting(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Group()).IsRequired().HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Key()).IsRequired().HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Value()).IsRequired().HasColumnType(ModelStrings.TextType());
            b.HasKey(ModelStrings.Id());
            // Only Key is unique, not the pair of Group and Key, so two settings with the same key
            // in different groups still conflict on insert.
            b.HasIndex(ModelStrings.Key()).IsUnique();
            b.ToTable(ModelStrings.SettingsTable());
        }

        /// <summary>
        /// Configures a device type with a required Name up to 100 characters, a SortOrder, and
        /// active and deleted flags. Apart from the primary key no index is declared.
        /// </summary>
        private static void ConfigureDeviceType(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<DateTime>(ModelStrings.CreatedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<bool>(ModelStrings.IsActive()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsDeleted()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.SortOrder()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.ToTable(ModelStrings.DeviceTypesTable());
        }

        /// <summary>
        /// Configures a custom field definition tied to a required CategoryId, which is not indexed
        /// here. Name is required up to 100 characters and Placeholder is optional up to 100, while
        /// Options and DefaultValue are optional text without a limit.
        /// </summary>
        private static void ConfigureCustomField(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<DateTime>(ModelStrings.CreatedAt()).HasColumnType(ModelStrings.TextType());
            b.Property<int>(ModelStrings.CategoryId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsRequired()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsActive()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsDeleted()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Name()).IsRequired().HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            // FieldType is stored as a non-nullable integer.
            b.Property<int>(ModelStrings.FieldType()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.Options()).HasColumnType(ModelStrings.TextType());
            b.Property<string>(ModelStrings.Placeholder()).HasMaxLength(100).HasColumnType(ModelStrings.TextType());
            // This MaxLength is a stored integer column of the field definition, not a limit on
            // the column itself. It is non-nullable, so every field row carries a number.
            b.Property<int>(ModelStrings.MaxLength()).HasColumnType(ModelStrings.IntegerType());
            b.Property<string>(ModelStrings.DefaultValue()).HasColumnType(ModelStrings.TextType());
            b.Property<bool>(ModelStrings.ShowInList()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            b.ToTable(ModelStrings.CustomFieldsTable());
        }

        /// <summary>
        /// Configures a per-branch switch for a feature, with required BranchId and FeatureId and
        /// an IsEnabled flag.
        /// </summary>
        private static void ConfigureBranchFeature(EntityTypeBuilder b)
        {
            b.Property<int>(ModelStrings.Id()).ValueGeneratedOnAdd().HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.BranchId()).HasColumnType(ModelStrings.IntegerType());
            b.Property<bool>(ModelStrings.IsEnabled()).HasColumnType(ModelStrings.IntegerType());
            b.Property<int>(ModelStrings.FeatureId()).HasColumnType(ModelStrings.IntegerType());
            b.HasKey(ModelStrings.Id());
            // The composite unique index allows one row per pair of feature and branch. For
            // example, rows (3, 1) and (3, 2) can coexist, but a second (3, 1) is rejected.
            // Because FeatureId comes first, the same index also serves lookups by FeatureId
            // alone.
            b.HasIndex(ModelStrings.FeatureId(), ModelStrings.BranchId()).IsUnique();
            b.ToTable(ModelStrings.BranchFeaturesTable());
        }
    }
}
