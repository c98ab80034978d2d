/*
 * Schema migration that adds two nullable integer columns to InvoiceItems, indexes ReportSource,
 * and then runs the BackfillSql statements; Down undoes the schema changes in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261126000404_AddInvoiceItemReportSource")]
    public partial class AddInvoiceItemReportSource : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist take the column without needing a default; they
            // hold null at first.
            migrationBuilder.AddColumn<int>(
                name: "ReportSource",
                table: "InvoiceItems",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "VendorCompanyCategory",
                table: "InvoiceItems",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ReportSource",
                table: "InvoiceItems",
                column: "ReportSource");

            // These run only after both columns and the index exist, so the statements can
            // reference them; suppressTransaction false keeps each statement inside the
            // migration's transaction where the provider uses one.
            foreach (var sql in BackfillSql)
            {
                migrationBuilder.Sql(sql, suppressTransaction: false);
            }
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index goes first, since dropping ReportSource while the index still refers to it
            // can fail.
            migrationBuilder.DropIndex(
                name: "IX_InvoiceItems_ReportSource",
                table: "InvoiceItems");

            migrationBuilder.DropColumn(
                name: "ReportSource",
                table: "InvoiceItems");

            migrationBuilder.DropColumn(
                name: "VendorCompanyCategory",
                table: "InvoiceItems");
        }
    }
}
