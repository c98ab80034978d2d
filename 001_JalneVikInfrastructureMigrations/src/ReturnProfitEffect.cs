/*
 * Migration that adds a nullable EkPricePerKg decimal column to AuswertungsWerte and
 * AuswertungsPositions, then runs each BackfillSql statement in order. Down zeroes the
 * return-profit columns on every AuswertungsWerte row and drops both added columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261206171830_ReturnProfitEffect")]
    public partial class ReturnProfitEffect : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable so existing rows stay valid before the backfill runs; decimal(18,2) keeps
            // two fractional digits.
            migrationBuilder.AddColumn<decimal>(
                name: "EkPricePerKg",
                table: "AuswertungsWerte",
                type: "decimal(18,2)",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "EkPricePerKg",
                table: "AuswertungsPositions",
                type: "decimal(18,2)",
                nullable: true);

            // Runs after both AddColumn calls, each string as a separate SQL operation in
            // sequence.
            foreach (var sql in BackfillSql)
                migrationBuilder.Sql(sql);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No WHERE clause, so every row's ReturnProfitWeightG and ReturnProfitValueCents are
            // reset before the columns are dropped.
            migrationBuilder.Sql("UPDATE AuswertungsWerte SET ReturnProfitWeightG = 0, ReturnProfitValueCents = 0");

            migrationBuilder.DropColumn(
                name: "EkPricePerKg",
                table: "AuswertungsWerte");
            migrationBuilder.DropColumn(
                name: "EkPricePerKg",
                table: "AuswertungsPositions");
        }
    }
}
