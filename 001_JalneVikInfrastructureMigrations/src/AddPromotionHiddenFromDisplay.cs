/*
 * An Entity Framework Core migration that adds a non-nullable boolean HiddenFromDisplay column to
 * price_promotion and removes it on rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260919110157_AddPromotionHiddenFromDisplay")]
    public class AddPromotionHiddenFromDisplay : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills existing rows, which lets a non-nullable column join a
            // populated table.
            migrationBuilder.AddColumn<bool>(
                name: "HiddenFromDisplay",
                table: "price_promotion",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards stored flags; reapplying resets every row to false.
            migrationBuilder.DropColumn(
                name: "HiddenFromDisplay",
                table: "price_promotion");
        }
    }
}
