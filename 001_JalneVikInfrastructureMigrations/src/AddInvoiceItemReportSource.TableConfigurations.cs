/*
 * Holds part of the AddInvoiceItemReportSource migration: an ordered list of six backfill SQL
 * statements, and private builders that describe seven tables by string column name (invoice
 * items, branches, zones, customers, payable statements, sale bills and stock movements). Each
 * builder takes an untyped EntityTypeBuilder and declares every column as a shadow property,
 * giving its CLR type and an explicit column type from the matching ...ColumnTypes class. It then
 * sets the primary key and any indexes, and names the table last. The builders share no state and
 * do not depend on one another's order. Column names and type strings come only from the
 * ...Columns and ...ColumnTypes constants, so a column rename belongs in those constants rather
 * than in these calls.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// Phase 5C: a product can be bought on several invoices then all
    /// returned later - the single "last used" snapshot sales/buying-rate reports joined
    /// breaks (only the most recent invoice counts). This adds a dedicated source mapping
    /// on <c>invoice_items</c>: the purchase invoice a sales line belongs to
    /// (<c>ReportSourceInvoiceId</c>), set at save time by FIFO lot command consumption and
    /// the purchase-return allocator. Every writer pins an existing, same-product
    /// <c>invoices</c> row (the column has a real FK with ON DELETE SET NULL), and the
    /// backfill below uses the on-line invoice reference, so no invoice reference is left
    /// dangling and no FK needs to be disabled. Backfilled approximately from evidence
    /// only: exactly one unambiguous application (customer_return + ReturnInvoiceRef) or
    /// exactly one sales/sales_return/damage_loss command line referencing it.
    /// </summary>
    public partial class AddInvoiceItemReportSource : Migration
    {
        /// <summary>
        /// Collects the backfill statements into one array in fixed order, Statement1 first.
        /// Anything that runs the array in sequence applies the SQL in this order, so inserting or
        /// reordering entries changes what runs first. The field is static, so it can be read
        /// without a migration instance.
        /// </summary>
        public static readonly string[] BackfillSql = new string[]
        {
            ReportSourceBackfillSql.Statement1,
            ReportSourceBackfillSql.Statement2,
            ReportSourceBackfillSql.Statement3,
            ReportSourceBackfillSql.Statement4,
            ReportSourceBackfillSql.Statement5,
            ReportSourceBackfillSql.Statement6
        };

        /// <summary>
        /// Explicit CLR-type hints for SQLite migration translation only. Runtime query
        /// materialization uses EF metadata from the entity configuration, independently
        /// from this DDL compatibility metadata.
        /// </summary>
        private static void ConfigreInvoiceItems(EntityTypeBuilder b)
        {
            // Id becomes the primary key below. ValueGeneratedOnAdd marks it as assigned by the
            // database on insert, so new rows leave it unset.
            b.Property<int>(InvoiceItemColumns.Id).ValueGeneratedOnAdd().HasColumnType(InvoiceItemColumnTypes.Id);
            b.Property<decimal>(InvoiceItemColumns.Qty).HasColumnType(InvoiceItemColumnTypes.Quantity);
            // Declared as int?, so the column is nullable. A line with no known purchase invoice
            // keeps NULL, which is also the value a SET NULL delete writes. It uses the same
            // integer column type as the id columns.
            b.Property<int?>(InvoiceItemColumns.ReportSourceInvoiceId).HasColumnType(InvoiceItemColumnTypes.Id);
            // IsRequired makes Type NOT NULL. Under #nullable disable, string properties without
            // it, such as SyncId, stay optional.
            b.Property<string>(InvoiceItemColumns.Type).IsRequired().HasColumnType(InvoiceItemColumnTypes.NonBlankText);
            // Both timestamps use the UtcDateTime column type, so values written here are expected
            // in UTC.
            b.Property<DateTime>(InvoiceItemColumns.CreatedDateTime).HasColumnType(InvoiceItemColumnTypes.UtcDateTime);
            b.Property<DateTime>(InvoiceItemColumns.UpdatedAt).HasColumnType(InvoiceItemColumnTypes.UtcDateTime);
            // IsActive uses this table's Boolean column type, while the tables below use their own
            // BooleanFlag type.
            b.Property<bool>(InvoiceItemColumns.IsActive).HasColumnType(InvoiceItemColumnTypes.Boolean);
            b.Property<string>(InvoiceItemColumns.SyncId).HasColumnType(InvoiceItemColumnTypes.NonBlankText);
            b.Property<int?>(InvoiceItemColumns.UpdatedBy).HasColumnType(InvoiceItemColumnTypes.Id);

            b.HasKey(InvoiceItemColumns.Id);
            // Indexing the report-source column lets a query find every sales line pinned to one
            // purchase invoice without scanning the whole table.
            b.HasIndex(InvoiceItemColumns.ReportSourceInvoiceId);
            b.HasIndex(InvoiceItemColumns.Type);
            b.HasIndex(InvoiceItemColumns.UpdatedAt);
            b.HasIndex(InvoiceItemColumns.IsActive);
            b.HasIndex(InvoiceItemColumns.UpdatedBy);

            // ToTable comes last and names the table from the constants. The calls above refer to
            // columns only by name, so they describe whatever table is named here.
            b.ToTable(InvoiceItemColumns.Table);
        }

        private static void ConfigreBranches(EntityTypeBuilder b)
        {
            b.Property<int>(BranchColumns.Id).ValueGeneratedOnAdd().HasColumnType(BranchColumnTypes.Id);
            b.Property<int>(BranchColumns.ZoneId).HasColumnType(BranchColumnTypes.Id);
            // DisplayOrder is an ordering number, not a key, but it is stored with the same
            // integer column type as the ids.
            b.Property<int>(BranchColumns.DisplayOrder).HasColumnType(BranchColumnTypes.Id);
            b.Property<bool>(BranchColumns.IsFallback).HasColumnType(BranchColumnTypes.BooleanFlag);
            b.Property<bool>(BranchColumns.IsActive).HasColumnType(BranchColumnTypes.BooleanFlag);
            b.Property<bool>(BranchColumns.AutoAssignOrders).HasColumnType(BranchColumnTypes.BooleanFlag);
            // Name is NOT NULL with a declared maximum of 100 characters. Address is optional with
            // a maximum of 2000.
            b.Property<string>(BranchColumns.Name).IsRequired().HasMaxLength(100).HasColumnType(BranchColumnTypes.Text);
            b.Property<string>(BranchColumns.Address).HasMaxLength(2000).HasColumnType(BranchColumnTypes.Text);
            // CreatedBy is a non-nullable int here, unlike the int? UpdatedBy on invoice items and
            // customers.
            b.Property<int>(BranchColumns.CreatedBy).HasColumnType(BranchColumnTypes.Id);

            b.HasKey(BranchColumns.Id);
            // ZoneId is indexed so the branches of one zone can be found without a full scan.
            b.HasIndex(BranchColumns.ZoneId);

            b.ToTable(BranchColumns.Table);
        }

        private static void ConfigreZones(EntityTypeBuilder b)
        {
            b.Property<int>(ZoneColumns.Id).ValueGeneratedOnAdd().HasColumnType(ZoneColumnTypes.Id);
            b.Property<DateTime>(ZoneColumns.CreatedDateTime).HasColumnType(ZoneColumnTypes.UtcDateTime);
            b.Property<bool>(ZoneColumns.IsFallback).HasColumnType(ZoneColumnTypes.BooleanFlag);
            b.Property<bool>(ZoneColumns.IsActive).HasColumnType(ZoneColumnTypes.BooleanFlag);
            b.Property<string>(ZoneColumns.Name).IsRequired().HasMaxLength(100).HasColumnType(ZoneColumnTypes.Text);
            b.Property<int>(ZoneColumns.CreatedBy).HasColumnType(ZoneColumnTypes.Id);

            // Zones get only the primary key; no secondary index is declared.
            b.HasKey(ZoneColumns.Id);

            b.ToTable(ZoneColumns.Table);
        }

        private static void ConfigreCustomers(EntityTypeBuilder b)
        {
            b.Property<int>(CustomerColumns.Id).ValueGeneratedOnAdd().HasColumnType(CustomerColumnTypes.Id);
            // BranchId is a non-nullable int, so every customer row carries a branch id; it is
            // indexed below.
            b.Property<int>(CustomerColumns.BranchId).HasColumnType(CustomerColumnTypes.Id);
            b.Property<string>(CustomerColumns.Address).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.Phone).HasMaxLength(50).HasColumnType(CustomerColumnTypes.Text);
            // Name and Code are the required text columns of a customer, each capped at 100
            // characters. The other text columns may be NULL.
            b.Property<string>(CustomerColumns.Name).IsRequired().HasMaxLength(100).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.AltPhone).HasMaxLength(50).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.Email).HasMaxLength(100).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.Notes).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.SyncId).HasColumnType(CustomerColumnTypes.Text);
            b.Property<string>(CustomerColumns.TaxNumber).HasColumnType(CustomerColumnTypes.Text);
            b.Property<DateTime>(CustomerColumns.RegisteredAt).HasColumnType(CustomerColumnTypes.UtcDateTime);
            b.Property<int?>(CustomerColumns.UpdatedBy).HasColumnType(CustomerColumnTypes.Id);
            b.Property<string>(CustomerColumns.Code).IsRequired().HasMaxLength(100).HasColumnType(CustomerColumnTypes.Text);

            b.HasKey(CustomerColumns.Id);
            b.HasIndex(CustomerColumns.BranchId);
            // Phone, Name and RegisteredAt are indexed, supporting lookups by phone or name and
            // range filters on registration time.
            b.HasIndex(CustomerColumns.Phone);
            b.HasIndex(CustomerColumns.Name);
            b.HasIndex(CustomerColumns.RegisteredAt);
            b.HasIndex(CustomerColumns.UpdatedBy);

            b.ToTable(CustomerColumns.Table);
        }

        private static void ConfigrePayableStatements(EntityTypeBuilder b)
        {
            b.Property<int>(PayableStatementColumns.Id).ValueGeneratedOnAdd().HasColumnType(PayableStatementColumnTypes.Id);
            b.Property<DateTime>(PayableStatementColumns.CreatedDateTime).HasColumnType(PayableStatementColumnTypes.UtcDateTime);
            // Ref and Name use the NonBlankText column type, but only Name is also marked
            // required.
            b.Property<string>(PayableStatementColumns.Ref).HasColumnType(PayableStatementColumnTypes.NonBlankText);
            b.Property<bool>(PayableStatementColumns.IsDrafts).HasColumnType(PayableStatementColumnTypes.BooleanFlag);
            b.Property<bool>(PayableStatementColumns.IsActive).HasColumnType(PayableStatementColumnTypes.BooleanFlag);
            b.Property<string>(PayableStatementColumns.Name).IsRequired().HasMaxLength(100).HasColumnType(PayableStatementColumnTypes.NonBlankText);

            // Payable statements get only the primary key.
            b.HasKey(PayableStatementColumns.Id);

            b.ToTable(PayableStatementColumns.Table);
        }

        private static void ConfigreSaleBills(EntityTypeBuilder b)
        {
            b.Property<int>(SaleBillColumns.Id).ValueGeneratedOnAdd().HasColumnType(SaleBillColumnTypes.Id);
            // DiscountBalance and DiscountPaid are decimal?, so they may be NULL. PaidBalance and
            // TotalAmount are non-nullable. All four share the Money column type.
            b.Property<decimal?>(SaleBillColumns.DiscountBalance).HasColumnType(SaleBillColumnTypes.Money);
            b.Property<DateTime?>(SaleBillColumns.ReconciledAt).HasColumnType(SaleBillColumnTypes.UtcDateTime);
            b.Property<decimal>(SaleBillColumns.PaidBalance).HasColumnType(SaleBillColumnTypes.Money);
            b.Property<string>(SaleBillColumns.SyncId).HasColumnType(SaleBillColumnTypes.Text);
            b.Property<DateTime>(SaleBillColumns.BillDateTime).HasColumnType(SaleBillColumnTypes.UtcDateTime);
            b.Property<decimal>(SaleBillColumns.TotalAmount).HasColumnType(SaleBillColumnTypes.Money);
            b.Property<int>(SaleBillColumns.CreatedBy).HasColumnType(SaleBillColumnTypes.Id);
            b.Property<decimal?>(SaleBillColumns.DiscountPaid).HasColumnType(SaleBillColumnTypes.Money);

            b.HasKey(SaleBillColumns.Id);
            // BillDateTime and CreatedBy are indexed, for date-range queries and for filtering
            // bills by creator.
            b.HasIndex(SaleBillColumns.BillDateTime);
            b.HasIndex(SaleBillColumns.CreatedBy);

            b.ToTable(SaleBillColumns.Table);
        }

        private static void ConfigreStockMovements(EntityTypeBuilder b)
        {
            b.Property<int>(StockMovementColumns.Id).ValueGeneratedOnAdd().HasColumnType(StockMovementColumnTypes.Id);
            // Qty uses the same Quantity column type as invoice_items.Qty.
            b.Property<decimal>(StockMovementColumns.Qty).HasColumnType(StockMovementColumnTypes.Quantity);
            b.Property<int?>(StockMovementColumns.ProductId).HasColumnType(StockMovementColumnTypes.Id);
            b.Property<DateTime>(StockMovementColumns.UpdatedAt).HasColumnType(StockMovementColumnTypes.UtcDateTime);
            // Every reference column on a movement is int? (product, invoice, invoice item, source
            // item, branch and lot), so a movement can exist without any of them.
            b.Property<int?>(StockMovementColumns.InvoiceId).HasColumnType(StockMovementColumnTypes.Id);
            b.Property<int?>(StockMovementColumns.InvoiceItemId).HasColumnType(StockMovementColumnTypes.Id);
            b.Property<int?>(StockMovementColumns.SourceItemId).HasColumnType(StockMovementColumnTypes.Id);
            b.Property<int?>(StockMovementColumns.BranchId).HasColumnType(StockMovementColumnTypes.Id);
            b.Property<string>(StockMovementColumns.Notes).HasColumnType(StockMovementColumnTypes.Text);
            b.Property<int?>(StockMovementColumns.LotId).HasColumnType(StockMovementColumnTypes.Id);
            // MovementType is a non-nullable int stored with the id column type.
            b.Property<int>(StockMovementColumns.MovementType).HasColumnType(StockMovementColumnTypes.Id);
            // CreatedBy is text here, unlike the integer CreatedBy on branches, zones and sale
            // bills.
            b.Property<string>(StockMovementColumns.CreatedBy).HasColumnType(StockMovementColumnTypes.Text);
            b.Property<string>(StockMovementColumns.Reference).HasColumnType(StockMovementColumnTypes.Text);

            b.HasKey(StockMovementColumns.Id);
            // Indexes cover the product, invoice, invoice item, branch and lot references, plus
            // UpdatedAt, so movements can be filtered by any of these or by change time.
            b.HasIndex(StockMovementColumns.ProductId);
            b.HasIndex(StockMovementColumns.UpdatedAt);
            b.HasIndex(StockMovementColumns.InvoiceId);
            b.HasIndex(StockMovementColumns.InvoiceItemId);
            b.HasIndex(StockMovementColumns.BranchId);
            b.HasIndex(StockMovementColumns.LotId);

            b.ToTable(StockMovementColumns.Table);
        }
    }
}
