/*
 * Adds two tables through Entity Framework Core migrations: one holds material rows, each tying a
 * product, a quantity and a unit cost to a service order line, and the other records price
 * adjustments on a service order with an optional technician and a UTC timestamp. Up first creates
 * both tables with their keys and foreign keys, and only then the indexes on their foreign key
 * columns, because an index needs its table to exist. Down drops the two tables, which removes
 * their indexes and constraints with them. BuildTargetModel describes the model as it stands once
 * Up has run, using entity name strings rather than classes. All table and column names come from
 * the JalneVikEF constants.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

[DbContext(typeof(JalneVikDbContext))]
[Migration("20261107103959_AddOrderMaterialsAndAdjustment")]
public partial class AddOrderMaterialsAndAdjustment : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Quantity and UnitCost are both non-null decimals but use different column type constants
        // (Money and DecimalDefault), so every material row must carry both values.
        migrationBuilder.CreateTable(
            name: JalneVikEF.TableNames.ServiceOrderMaterials,
            columns: table => new
            {
                Id = table.Column<int>(type: JalneVikEF.Types.Int, nullable: false)
                    .Annotation(JalneVikEF.TableNames.SqliteAutoincrement, true),
                ServiceOrderLineId = table.Column<int>(type: JalneVikEF.Types.Int, nullable: false),
                ProductId = table.Column<int>(type: JalneVikEF.Types.Int, nullable: false),
                Quantity = table.Column<decimal>(type: JalneVikEF.Types.Money, nullable: false),
                UnitCost = table.Column<decimal>(type: JalneVikEF.Types.DecimalDefault, nullable: false)
            },
            constraints: table =>
            {
                // Id is filled by the database on insert through the annotation attached above
                // with value true, so inserts leave it unset.
                table.PrimaryKey(JalneVikEF.TableNames.PrimaryKey, x => x.Id);
                // Cascade: deleting a product also deletes every material row that references it.
                table.ForeignKey(JalneVikEF.TableNames.ProductForeignKey,
                    x => x.ProductId, JalneVikEF.TableNames.Products, JalneVikEF.Columns.Id, onDelete: ReferentialAction.Cascade);
                // This key also cascades, so deleting a service order line deletes its materials,
                // and no material row outlives its line.
                table.ForeignKey(JalneVikEF.TableNames.ServiceOrderLineForeignKey,
                    x => x.ServiceOrderLineId, JalneVikEF.TableNames.ServiceOrderLines, JalneVikEF.Columns.Id, onDelete: ReferentialAction.Cascade);
            });

        // Neither new table references the other, so the two CreateTable calls could run in either
        // order.
        migrationBuilder.CreateTable(
            name: JalneVikEF.TableNames.OrderAdjustments,
            columns: table => new
            {
                Id = table.Column<int>(type: JalneVikEF.Types.Int, nullable: false)
                    .Annotation(JalneVikEF.TableNames.SqliteAutoincrement, true),
                ServiceOrderId = table.Column<int>(type: JalneVikEF.Types.Int, nullable: false),
                TechnicianId = table.Column<int>(type: JalneVikEF.Types.Int, nullable: true),
                NewPrice = table.Column<decimal>(type: JalneVikEF.Types.DecimalDefault, nullable: false),
                AdjustedAt = table.Column<DateTime>(type: JalneVikEF.Types.DateTimeUtc, nullable: false)
            },
            constraints: table =>
            {
                // This primary key uses a different constraint name constant from the one on the
                // materials table, so the two keys get separate names.
                table.PrimaryKey(JalneVikEF.TableNames.PrimaryKeyOrderAdjustment, x => x.Id);
                // TechnicianId points at ExpenseAttributors, and Restrict refuses to delete an
                // attributor while an adjustment still references it. The column is nullable, so
                // an adjustment with no technician has nothing to check.
                table.ForeignKey(JalneVikEF.TableNames.TechnicianForeignKey,
                    x => x.TechnicianId, JalneVikEF.TableNames.ExpenseAttributors, JalneVikEF.Columns.Id, onDelete: ReferentialAction.Restrict);
                // The constraint name is built inline from FK_, the adjustments table, the service
                // orders table and the column, joined by underscores; for names A, B and C it
                // becomes FK_A_B_C. Cascade means deleting a service order deletes all its
                // adjustments.
                table.ForeignKey($"FK_{JalneVikEF.TableNames.OrderAdjustments}_{JalneVikEF.TableNames.ServiceOrders}_{JalneVikEF.Columns.ServiceOrderId}",
                    x => x.ServiceOrderId, JalneVikEF.TableNames.ServiceOrders, JalneVikEF.Columns.Id, onDelete: ReferentialAction.Cascade);
            });

        // Every foreign key column of the two new tables gets an index. These calls come after
        // both CreateTable calls because each index needs its table to exist.
        migrationBuilder.CreateIndex(
            name: JalneVikEF.TableNames.ProductIdIndex,
            table: JalneVikEF.TableNames.ServiceOrderMaterials,
            column: JalneVikEF.Columns.ProductId);

        migrationBuilder.CreateIndex(
            name: JalneVikEF.TableNames.ServiceOrderLineIdIndex,
            table: JalneVikEF.TableNames.ServiceOrderMaterials,
            column: JalneVikEF.Columns.ServiceOrderLineId);

        migrationBuilder.CreateIndex(
            name: JalneVikEF.TableNames.ServiceOrderIdIndexAdjustment,
            table: JalneVikEF.TableNames.OrderAdjustments,
            column: JalneVikEF.Columns.ServiceOrderId);

        // This indexes the nullable TechnicianId, which is the column checked when an attributor
        // delete is refused by Restrict.
        migrationBuilder.CreateIndex(
            name: JalneVikEF.TableNames.TechnicianIdIndex,
            table: JalneVikEF.TableNames.OrderAdjustments,
            column: JalneVikEF.Columns.TechnicianId);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping a table also drops its indexes and foreign keys, so no DropIndex calls are
        // needed, and the drop order does not matter because neither table references the other.
        // Any stored material and adjustment rows are lost.
        migrationBuilder.DropTable(name: JalneVikEF.TableNames.ServiceOrderMaterials);
        migrationBuilder.DropTable(name: JalneVikEF.TableNames.OrderAdjustments);
    }

    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // The same annotation that Up attaches to each new Id column is set here at model level,
        // with value true.
        modelBuilder
            .HasAnnotation(JalneVikEF.TableNames.SqliteAutoincrement, true);

        // Each entity is keyed by its table-name string, so no CLR type is needed. Each block
        // lists the columns, then the key and indexes, and finally maps to the table of the same
        // name.
        modelBuilder.Entity(JalneVikEF.TableNames.Budgets, b =>
        {
            // ValueGeneratedOnAdd tells EF that the database supplies Id on insert, matching the
            // annotation used in Up.
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<decimal>(JalneVikEF.Columns.Total).HasColumnType(JalneVikEF.Types.Money);
            b.Property<int?>(JalneVikEF.Columns.RequesterId).HasColumnType(JalneVikEF.Types.Int);
            // IsRequired makes Code non-null. Holder below has no such call, so it stays nullable.
            b.Property<string>(JalneVikEF.Columns.Code).IsRequired().HasColumnType(JalneVikEF.Types.Text);
            // DateTime properties in this model are mostly mapped to the Text column type and
            // bools to Int, so dates are stored as text and flags as integers.
            b.Property<DateTime>(JalneVikEF.Columns.CreatedAt).HasColumnType(JalneVikEF.Types.Text);
            b.Property<DateTime>(JalneVikEF.Columns.ServiceDate).HasColumnType(JalneVikEF.Types.Text);
            b.Property<bool>(JalneVikEF.Columns.IsActive).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.Holder).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int?>(JalneVikEF.Columns.ExpenseAttributorId).HasColumnType(JalneVikEF.Types.Int);

            // Besides the key, five non-unique indexes cover the lookup columns, including the
            // IsActive flag.
            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.RequesterId);
            b.HasIndex(JalneVikEF.Columns.Code);
            b.HasIndex(JalneVikEF.Columns.ServiceDate);
            b.HasIndex(JalneVikEF.Columns.IsActive);
            b.HasIndex(JalneVikEF.Columns.ExpenseAttributorId);
            b.ToTable(JalneVikEF.TableNames.Budgets);
        });

        modelBuilder.Entity(JalneVikEF.TableNames.Clients, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.Identity).HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.ClientTypeId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<bool>(JalneVikEF.Columns.FiscalOnly).HasColumnType(JalneVikEF.Types.Int);
            b.Property<bool>(JalneVikEF.Columns.IsActive).HasColumnType(JalneVikEF.Types.Int);
            b.Property<bool>(JalneVikEF.Columns.Status).HasColumnType(JalneVikEF.Types.Int);
            // Name is required and limited to 100 characters, while Address is optional and allows
            // up to 2000.
            b.Property<string>(JalneVikEF.Columns.Name).IsRequired().HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Address).HasMaxLength(2000).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int>(JalneVikEF.Columns.PaymentTerm).HasColumnType(JalneVikEF.Types.Int);

            b.HasKey(JalneVikEF.Columns.Id);
            // The index on Identity is not declared unique, so duplicate Identity values are
            // accepted.
            b.HasIndex(JalneVikEF.Columns.Identity);
            b.ToTable(JalneVikEF.TableNames.Clients);
        });

        // Client types carry the same FiscalOnly, IsActive and PaymentTerm columns as clients.
        modelBuilder.Entity(JalneVikEF.TableNames.ClientTypes, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<DateTime>(JalneVikEF.Columns.CreatedAt).HasColumnType(JalneVikEF.Types.Text);
            b.Property<bool>(JalneVikEF.Columns.FiscalOnly).HasColumnType(JalneVikEF.Types.Int);
            b.Property<bool>(JalneVikEF.Columns.IsActive).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.Name).IsRequired().HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int>(JalneVikEF.Columns.PaymentTerm).HasColumnType(JalneVikEF.Types.Int);

            b.HasKey(JalneVikEF.Columns.Id);
            b.ToTable(JalneVikEF.TableNames.ClientTypes);
        });

        modelBuilder.Entity(JalneVikEF.TableNames.Collectors, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.Seating).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.FixedPhone).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Email).HasMaxLength(50).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.FullName).IsRequired().HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.MobilePhone).HasMaxLength(50).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Reference).HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.City).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Holder).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.District).HasColumnType(JalneVikEF.Types.Text);
            b.Property<DateTime>(JalneVikEF.Columns.RegistrationDate).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int?>(JalneVikEF.Columns.ExpenseAttributorId).HasColumnType(JalneVikEF.Types.Int);
            // Note is required here, while the Note column on service orders is optional.
            b.Property<string>(JalneVikEF.Columns.Note).IsRequired().HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);

            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.Seating);
            b.HasIndex(JalneVikEF.Columns.Email);
            b.HasIndex(JalneVikEF.Columns.FullName);
            b.HasIndex(JalneVikEF.Columns.RegistrationDate);
            b.HasIndex(JalneVikEF.Columns.ExpenseAttributorId);
            b.ToTable(JalneVikEF.TableNames.Collectors);
        });

        // This table is the parent that OrderAdjustments.TechnicianId references under the
        // Restrict rule set in Up.
        modelBuilder.Entity(JalneVikEF.TableNames.ExpenseAttributors, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<DateTime>(JalneVikEF.Columns.CreatedAt).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Description).HasColumnType(JalneVikEF.Types.Text);
            b.Property<bool>(JalneVikEF.Columns.FiscalOnly).HasColumnType(JalneVikEF.Types.Int);
            b.Property<bool>(JalneVikEF.Columns.IsActive).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.Name).IsRequired().HasMaxLength(100).HasColumnType(JalneVikEF.Types.Text);

            b.HasKey(JalneVikEF.Columns.Id);
            b.ToTable(JalneVikEF.TableNames.ExpenseAttributors);
        });

        modelBuilder.Entity(JalneVikEF.TableNames.FinalBusinessLines, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            // Amount and Rate are nullable decimals, while BaseAmount and Tax are required.
            b.Property<decimal?>(JalneVikEF.Columns.Amount).HasColumnType(JalneVikEF.Types.Money);
            b.Property<DateTime?>(JalneVikEF.Columns.IssueDate).HasColumnType(JalneVikEF.Types.Text);
            b.Property<decimal>(JalneVikEF.Columns.BaseAmount).HasColumnType(JalneVikEF.Types.Money);
            b.Property<string>(JalneVikEF.Columns.Holder).HasColumnType(JalneVikEF.Types.Text);
            b.Property<DateTime>(JalneVikEF.Columns.DueDate).HasColumnType(JalneVikEF.Types.Text);
            b.Property<decimal>(JalneVikEF.Columns.Tax).HasColumnType(JalneVikEF.Types.Money);
            // Here ExpenseAttributorId is a non-nullable int, so every line must name an
            // attributor.
            b.Property<int>(JalneVikEF.Columns.ExpenseAttributorId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<decimal?>(JalneVikEF.Columns.Rate).HasColumnType(JalneVikEF.Types.Money);

            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.DueDate);
            b.HasIndex(JalneVikEF.Columns.ExpenseAttributorId);
            b.ToTable(JalneVikEF.TableNames.FinalBusinessLines);
        });

        // These columns, the key and both indexes must stay identical to the CreateTable and
        // CreateIndex calls in Up.
        modelBuilder.Entity(JalneVikEF.TableNames.OrderAdjustments, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.ServiceOrderId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<int?>(JalneVikEF.Columns.TechnicianId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<decimal>(JalneVikEF.Columns.NewPrice).HasColumnType(JalneVikEF.Types.DecimalDefault);
            // AdjustedAt uses the DateTimeUtc column type instead of the Text type that the other
            // date columns use.
            b.Property<DateTime>(JalneVikEF.Columns.AdjustedAt).HasColumnType(JalneVikEF.Types.DateTimeUtc);

            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.ServiceOrderId);
            b.HasIndex(JalneVikEF.Columns.TechnicianId);
            b.ToTable(JalneVikEF.TableNames.OrderAdjustments);
        });

        // The parent of OrderAdjustments; deleting a row here cascades to its adjustments.
        modelBuilder.Entity(JalneVikEF.TableNames.ServiceOrders, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<decimal>(JalneVikEF.Columns.Total).HasColumnType(JalneVikEF.Types.Money);
            b.Property<int?>(JalneVikEF.Columns.CollectorId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<DateTime>(JalneVikEF.Columns.ServiceDate).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int?>(JalneVikEF.Columns.ClientId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<int?>(JalneVikEF.Columns.TechnicianId).HasColumnType(JalneVikEF.Types.Int);
            // ParentOrderId is nullable and has no index among those declared below.
            b.Property<int?>(JalneVikEF.Columns.ParentOrderId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<int?>(JalneVikEF.Columns.EquipmentId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.Observation).HasColumnType(JalneVikEF.Types.Text);
            b.Property<int?>(JalneVikEF.Columns.BranchId).HasColumnType(JalneVikEF.Types.Int);
            // InvoiceNumber is a non-nullable int, so every order needs a number.
            b.Property<int>(JalneVikEF.Columns.InvoiceNumber).HasColumnType(JalneVikEF.Types.Int);
            b.Property<string>(JalneVikEF.Columns.ExpenseAttributorId).HasColumnType(JalneVikEF.Types.Text);
            b.Property<string>(JalneVikEF.Columns.Note).HasColumnType(JalneVikEF.Types.Text);

            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.CollectorId);
            b.HasIndex(JalneVikEF.Columns.ServiceDate);
            b.HasIndex(JalneVikEF.Columns.ClientId);
            b.HasIndex(JalneVikEF.Columns.TechnicianId);
            b.HasIndex(JalneVikEF.Columns.EquipmentId);
            b.HasIndex(JalneVikEF.Columns.BranchId);
            b.ToTable(JalneVikEF.TableNames.ServiceOrders);
        });

        // This must match Up's materials table: two required foreign key ints, two decimals with
        // different column types, and indexes on both foreign keys.
        modelBuilder.Entity(JalneVikEF.TableNames.ServiceOrderMaterials, b =>
        {
            b.Property<int>(JalneVikEF.Columns.Id).ValueGeneratedOnAdd().HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.ServiceOrderLineId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<int>(JalneVikEF.Columns.ProductId).HasColumnType(JalneVikEF.Types.Int);
            b.Property<decimal>(JalneVikEF.Columns.Quantity).HasColumnType(JalneVikEF.Types.Money);
            b.Property<decimal>(JalneVikEF.Columns.UnitCost).HasColumnType(JalneVikEF.Types.DecimalDefault);

            b.HasKey(JalneVikEF.Columns.Id);
            b.HasIndex(JalneVikEF.Columns.ProductId);
            b.HasIndex(JalneVikEF.Columns.ServiceOrderLineId);
            b.ToTable(JalneVikEF.TableNames.ServiceOrderMaterials);
        });
#pragma warning restore 612, 618
    }
}
