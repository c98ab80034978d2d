/*
 * Migrates the JalneVik database schema: it extends existing tables with new columns and adds a
 * ledger entry table and a reversal table. Up runs in a fixed order: columns on the existing
 * tables first, then the two new tables, then their indexes, and last the statements in
 * BackfillSql, so the data step runs against the finished schema. Down drops both tables and then
 * the five added columns. Most table, column, type and index names come from constants on
 * JalneVikDbContext, so this migration and the context share those names.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// Customer Ledger: adds ledger columns to the existing billing tables, creates the CustomerLedgerEntry
    /// and CustomerLedgerEntryReversal tables with their indexes, then runs the backfill statements.
    /// </summary>
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261206201742_CustomerLedger")]
    public partial class CustomerLedgerTables : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Steps run in dependency order. Tables and columns must exist before indexes can
        /// reference them, and all of them must exist before the backfill SQL reads or fills them.
        /// </summary>
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // A non-nullable column added to a table that already has rows needs a default, so
            // every existing row gets 0. The other two non-nullable decimal columns below work the
            // same way.
            migrationBuilder.AddColumn<decimal>(
                name: JalneVikDbContext.InvoiceTable,
                table: JalneVikDbContext.CompanyDatabaseSchema,
                type: JalneVikDbContext.TextType,
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                name: JalneVikDbContext.PaymentTable,
                table: JalneVikDbContext.CompanyDatabaseSchema,
                type: JalneVikDbContext.TextType,
                nullable: false,
                defaultValue: 0m);

            // This column is nullable and has no default, so existing rows hold null until
            // something sets a value.
            migrationBuilder.AddColumn<int>(
                name: JalneVikDbContext.CustomerTable,
                table: JalneVikDbContext.CustomerDatabaseSchema,
                type: JalneVikDbContext.SqliteBigintType,
                nullable: true);

            // This nullable string column is capped at 32 characters, and existing rows start as
            // null.
            migrationBuilder.AddColumn<string>(
                name: JalneVikDbContext.PreOpenPeriodTable,
                table: JalneVikDbContext.CustomerDatabaseSchema,
                type: JalneVikDbContext.StringType,
                maxLength: 32,
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: JalneVikDbContext.InvoiceTable,
                table: JalneVikDbContext.CustomerDatabaseSchema,
                type: JalneVikDbContext.TextType,
                nullable: false,
                defaultValue: 0m);

            // Id comes from the SqliteAutoIncrementID helper, and the constraints block makes it
            // the primary key. TimestampedAt is the only nullable column. Rows inserted without
            // flag values start with IsCancelled false and IsActive true.
            migrationBuilder.CreateTable(
                name: JalneVikDbContext.CustomerLedgerEntryTable,
                columns: table => new
                {
                    Id = JalneVikDbContext.SqliteAutoIncrementID(table),
                    EntryType = table.Column<string>(type: JalneVikDbContext.TextType),
                    Side = table.Column<string>(type: JalneVikDbContext.TextType),
                    ReferenceModule = table.Column<string>(type: JalneVikDbContext.TextType),
                    Amount = table.Column<decimal>(type: JalneVikDbContext.TextType),
                    ReferenceId = table.Column<int>(type: JalneVikDbContext.SqliteBigintType),
                    TimestampedAt = table.Column<DateTime>(
                        type: JalneVikDbContext.TextType,
                        nullable: true),
                    IsCancelled = table.Column<bool>(type: JalneVikDbContext.BoolType, defaultValue: false),
                    IsActive = table.Column<bool>(type: JalneVikDbContext.BoolType, defaultValue: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomerLedgerEntry", x => x.Id);
                });

            // Rows link to an entry through CustomerLedgerEntryId as a plain column. The
            // constraints block declares only the primary key, so the database does not tie
            // reversal rows to entry rows. DeviceConflictHold defaults to false, and the
            // counterpart and restore columns may be null.
            migrationBuilder.CreateTable(
                name: JalneVikDbContext.CustomerLedgerEntryReversalTable,
                columns: table => new
                {
                    Id = JalneVikDbContext.SqliteAutoIncrementID(table),
                    DeviceConflictHold = table.Column<bool>(type: JalneVikDbContext.BoolType, defaultValue: false),
                    DeviceConflictCounterpartReference = table.Column<int>(
                        type: JalneVikDbContext.SqliteBigintType,
                        nullable: true),
                    DeviceConflictCounterpartReferenceModule = table.Column<string>(
                        type: JalneVikDbContext.TextType,
                        nullable: true),
                    CustomerLedgerEntryId = table.Column<int>(type: JalneVikDbContext.SqliteBigintType),
                    CheckedAt = table.Column<DateTime>(type: JalneVikDbContext.TextType),
                    RestoreRefCourseId = table.Column<int>(
                        type: JalneVikDbContext.SqliteBigintType,
                        nullable: true),
                    RestoreRefPaymentId = table.Column<int>(
                        type: JalneVikDbContext.SqliteBigintType,
                        nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomerLedgerEntryReversal", x => x.Id);
                });

            // In this composite index, column order matters. It serves filters on the customer-id
            // column alone, or on that column plus the timestamp, such as one customer's entries
            // in time order. It does not serve a filter on the timestamp alone.
            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIdxCustomerIdPostedAt,
                table: JalneVikDbContext.CustomerLedgerEntryTable,
                columns: new[] { JalneVikDbContext.SqliteColumnCustomerId, JalneVikDbContext.TimestampedAtColumn },
                unique: false);

            // This and the next two indexes are single-column indexes on the reference-module,
            // reference-id and version columns. Each serves a filter on its own column.
            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIdxReferenceModuleReferenceIdVersionVersioned,
                table: JalneVikDbContext.CustomerLedgerEntryTable,
                column: JalneVikDbContext.ReferenceModuleColumn,
                unique: false);

            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIdxReferenceModuleReferenceIdVersionVersioned2,
                table: JalneVikDbContext.CustomerLedgerEntryTable,
                column: JalneVikDbContext.ReferenceIdColumn,
                unique: false);

            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIdxReferenceModuleReferenceIdVersionVersioned3,
                table: JalneVikDbContext.CustomerLedgerEntryTable,
                column: JalneVikDbContext.VersionColumn,
                unique: false);

            // These two indexes are on the reversal table, not the entry table. Like every index
            // in this migration, they are non-unique, so duplicate values are allowed.
            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIndexCustomerIdIsCancelledCodex,
                table: JalneVikDbContext.CustomerLedgerEntryReversalTable,
                column: JalneVikDbContext.Cancelled,
                unique: false);

            migrationBuilder.CreateIndex(
                name: JalneVikDbContext.CustomerLedgerEntryIndexClearCodex,
                table: JalneVikDbContext.CustomerLedgerEntryReversalTable,
                column: JalneVikDbContext.CustomerTable,
                unique: false);

            // Each statement becomes its own SQL operation, applied in the order of the sequence.
            // A later statement can therefore depend on rows written by an earlier one.
            foreach (var sql in BackfillSql)
            {
                migrationBuilder.Sql(sql);
            }
        }

        /// <inheritdoc />
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropping a table also drops its indexes, so no DropIndex calls are needed. The entry
            // table can go first because no foreign key points to it from the reversal table.
            migrationBuilder.DropTable(name: JalneVikDbContext.CustomerLedgerEntryTable);

            migrationBuilder.DropTable(name: JalneVikDbContext.CustomerLedgerEntryReversalTable);

            // Each column is dropped by the same name and table pair used in Up. Its values,
            // including anything the backfill wrote, are removed with it.
            migrationBuilder.DropColumn(name: JalneVikDbContext.InvoiceTable, table: JalneVikDbContext.CompanyDatabaseSchema);

            migrationBuilder.DropColumn(name: JalneVikDbContext.PaymentTable, table: JalneVikDbContext.CompanyDatabaseSchema);

            migrationBuilder.DropColumn(name: JalneVikDbContext.CustomerTable, table: JalneVikDbContext.CustomerDatabaseSchema);

            migrationBuilder.DropColumn(name: JalneVikDbContext.PreOpenPeriodTable, table: JalneVikDbContext.CustomerDatabaseSchema);

            migrationBuilder.DropColumn(name: JalneVikDbContext.InvoiceTable, table: JalneVikDbContext.CustomerDatabaseSchema);
        }
    }
}
