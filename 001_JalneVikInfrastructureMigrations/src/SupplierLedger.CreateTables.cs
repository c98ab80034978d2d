/*
 * Adds the supplier ledger schema to a SQLite database through Entity Framework Core. Up creates
 * four tables: debt adjustments, payment allocations, credit adjustments and ledger entries. It
 * then indexes every foreign-key column, and Down drops the four tables again. The tables also
 * point at CaratSuppliers, CaratPurchasesOrders and CaratSupplierPayments, which this migration
 * does not create, so those must exist before Up runs. Creation follows the foreign keys, so no
 * table is created before a new table it references, and Down removes them in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261206230313_SupplierLedger")]
    public partial class SupplierLedger : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created first because credit adjustments and ledger entries both hold foreign keys
            // to it. The audit columns default to an empty string and to CURRENT_TIMESTAMP, so an
            // insert that omits them still meets NOT NULL. A column default applies only on
            // insert, so the database does not refresh ModifyDate on update. DateTime values are
            // stored as TEXT because SQLite has no date type.
            migrationBuilder.CreateTable(
                name: "CaratSupplierDebtAdjustments",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<long>(type: "INTEGER", nullable: false),
                    ModifyUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    ModifyDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP"),
                    InsertUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    InsertDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CaratSupplierDebtAdjustments", x => x.Id);
                    // Cascade: deleting a supplier row also deletes its debt adjustments, and
                    // through the ledger-entry keys below, the ledger entries that point at those
                    // adjustments.
                    table.ForeignKey(
                        name: "FK_CaratSupplierDebtAdjustments_CaratSuppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "CaratSuppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links a supplier payment to an amount and optionally to a purchase order.
            // PurchaseOrderId is nullable, and SQLite skips the foreign-key check for a NULL
            // value. Amount is a decimal with precision 18 and scale 2 that is stored as TEXT,
            // since SQLite has no exact decimal type.
            migrationBuilder.CreateTable(
                name: "CaratSupplierPaymentAllocations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierPaymentId = table.Column<long>(type: "INTEGER", nullable: false),
                    PurchaseOrderId = table.Column<long>(type: "INTEGER", nullable: true),
                    Amount = table.Column<decimal>(type: "TEXT", precision: 18, scale: 2, nullable: false),
                    ModifyUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    ModifyDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP"),
                    InsertUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    InsertDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CaratSupplierPaymentAllocations", x => x.Id);
                    // Both keys use NoAction, so the database neither deletes nor nulls
                    // allocations when the referenced order or payment goes away. With foreign-key
                    // enforcement on, deleting an order or payment that still has allocations is
                    // rejected instead.
                    table.ForeignKey(
                        name: "FK_CaratSupplierPaymentAllocations_CaratPurchasesOrders_PurchaseOrderId",
                        column: x => x.PurchaseOrderId,
                        principalTable: "CaratPurchasesOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                    table.ForeignKey(
                        name: "FK_CaratSupplierPaymentAllocations_CaratSupplierPayments_SupplierPaymentId",
                        column: x => x.SupplierPaymentId,
                        principalTable: "CaratSupplierPayments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                });

            // Created after debt adjustments because DebtAdjustmentId references that table.
            // SupplierPaymentId and DebtAdjustmentId are both nullable, so either, both or neither
            // may be set; the schema does not restrict the combination. CreatedAt is a plain TEXT
            // column capped at 20 characters with an empty-string default, separate from the
            // DateTime audit columns.
            migrationBuilder.CreateTable(
                name: "CaratSupplierCreditAdjustments",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<long>(type: "INTEGER", nullable: false),
                    SupplierPaymentId = table.Column<long>(type: "INTEGER", nullable: true),
                    DebtAdjustmentId = table.Column<long>(type: "INTEGER", nullable: true),
                    Amount = table.Column<decimal>(type: "TEXT", precision: 18, scale: 2, nullable: false),
                    CreatedAt = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false, defaultValue: ""),
                    ModifyUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    ModifyDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP"),
                    InsertUserName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false, defaultValue: ""),
                    InsertDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "CURRENT_TIMESTAMP")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CaratSupplierCreditAdjustments", x => x.Id);
                    // All three keys on this table use NoAction. Rows here are never removed or
                    // changed by a delete elsewhere, and a referenced debt adjustment or payment
                    // cannot be deleted while enforcement is on.
                    table.ForeignKey(
                        name: "FK_CaratSupplierCreditAdjustments_CaratSupplierDebtAdjustments_DebtAdjustmentId",
                        column: x => x.DebtAdjustmentId,
                        principalTable: "CaratSupplierDebtAdjustments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                    table.ForeignKey(
                        name: "FK_CaratSupplierCreditAdjustments_CaratSupplierPayments_SupplierPaymentId",
                        column: x => x.SupplierPaymentId,
                        principalTable: "CaratSupplierPayments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                    // Unlike the supplier key on debt adjustments, this one does not cascade. With
                    // enforcement on, deleting a supplier fails while any of its credit
                    // adjustments remain.
                    table.ForeignKey(
                        name: "FK_CaratSupplierCreditAdjustments_CaratSuppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "CaratSuppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                });

            // Created last because it references both adjustment tables as well as the suppliers,
            // purchase orders and payments tables. Each row has one required SupplierId and four
            // nullable source keys, and a NULL key skips its check. This is the only new table
            // without audit columns.
            migrationBuilder.CreateTable(
                name: "CaratSupplierLedgerEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<long>(type: "INTEGER", nullable: false),
                    PurchaseOrderId = table.Column<long>(type: "INTEGER", nullable: true),
                    SupplierPaymentId = table.Column<long>(type: "INTEGER", nullable: true),
                    DebtAdjustmentId = table.Column<long>(type: "INTEGER", nullable: true),
                    CreditAdjustmentId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CaratSupplierLedgerEntries", x => x.Id);
                    // Four of the five keys cascade, so a ledger entry is deleted with its
                    // supplier, purchase order, payment or debt adjustment. For example, deleting
                    // debt adjustment 7 deletes every ledger entry whose DebtAdjustmentId is 7.
                    table.ForeignKey(
                        name: "FK_CaratSupplierLedgerEntries_CaratPurchasesOrders_PurchaseOrderId",
                        column: x => x.PurchaseOrderId,
                        principalTable: "CaratPurchasesOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The credit-adjustment key is the only NoAction link here. With enforcement
                    // on, a credit adjustment cannot be deleted while a ledger entry still
                    // references it.
                    table.ForeignKey(
                        name: "FK_CaratSupplierLedgerEntries_CaratSupplierCreditAdjustments_CreditAdjustmentId",
                        column: x => x.CreditAdjustmentId,
                        principalTable: "CaratSupplierCreditAdjustments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.NoAction);
                    table.ForeignKey(
                        name: "FK_CaratSupplierLedgerEntries_CaratSupplierDebtAdjustments_DebtAdjustmentId",
                        column: x => x.DebtAdjustmentId,
                        principalTable: "CaratSupplierDebtAdjustments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CaratSupplierLedgerEntries_CaratSupplierPayments_SupplierPaymentId",
                        column: x => x.SupplierPaymentId,
                        principalTable: "CaratSupplierPayments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CaratSupplierLedgerEntries_CaratSuppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "CaratSuppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Adds one index per foreign-key column, eleven in all, covering each table in turn.
            // SQLite does not index the referencing side of a foreign key by itself. Without these
            // indexes, lookups by parent id, and the check or cascade run when a parent row is
            // deleted, would scan the whole child table.
            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierCreditAdjustments_DebtAdjustmentId",
                table: "CaratSupplierCreditAdjustments",
                column: "DebtAdjustmentId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierCreditAdjustments_SupplierId",
                table: "CaratSupplierCreditAdjustments",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierCreditAdjustments_SupplierPaymentId",
                table: "CaratSupplierCreditAdjustments",
                column: "SupplierPaymentId");

            // The only foreign-key column on debt adjustments; it backs the supplier cascade
            // delete.
            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierDebtAdjustments_SupplierId",
                table: "CaratSupplierDebtAdjustments",
                column: "SupplierId");

            // Five indexes, one per ledger-entry key, so entries can be found from any of their
            // sources.
            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierLedgerEntries_CreditAdjustmentId",
                table: "CaratSupplierLedgerEntries",
                column: "CreditAdjustmentId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierLedgerEntries_DebtAdjustmentId",
                table: "CaratSupplierLedgerEntries",
                column: "DebtAdjustmentId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierLedgerEntries_PurchaseOrderId",
                table: "CaratSupplierLedgerEntries",
                column: "PurchaseOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierLedgerEntries_SupplierId",
                table: "CaratSupplierLedgerEntries",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierLedgerEntries_SupplierPaymentId",
                table: "CaratSupplierLedgerEntries",
                column: "SupplierPaymentId");

            // Both allocation keys are indexed, so the NoAction check on deleting an order or
            // payment does not scan all allocations.
            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierPaymentAllocations_PurchaseOrderId",
                table: "CaratSupplierPaymentAllocations",
                column: "PurchaseOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_CaratSupplierPaymentAllocations_SupplierPaymentId",
                table: "CaratSupplierPaymentAllocations",
                column: "SupplierPaymentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the tables in reverse dependency order, starting here with ledger entries,
            // which reference both adjustment tables. SQLite drops a table's indexes along with
            // it, so the indexes created in Up need no DropIndex calls. The pre-existing tables
            // the keys point to are left untouched.
            migrationBuilder.DropTable(
                name: "CaratSupplierLedgerEntries");

            // Must come before debt adjustments, because its DebtAdjustmentId column references
            // that table.
            migrationBuilder.DropTable(
                name: "CaratSupplierCreditAdjustments");

            // Allocations reference none of the other three new tables, so their place in this
            // sequence does not matter.
            migrationBuilder.DropTable(
                name: "CaratSupplierPaymentAllocations");

            // Dropped last, once no remaining new table holds a foreign key to it.
            migrationBuilder.DropTable(
                name: "CaratSupplierDebtAdjustments");
        }
    }
}
