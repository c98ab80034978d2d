/*
 * Entity Framework Core schema migration that adds a nullable int ShortcutSlot column to
 * QuickButtons on Up and drops it again on Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddQuickButtonShortcutSlot : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get null and no default value is needed.
            migrationBuilder.AddColumn<int>(
                name: "ShortcutSlot",
                table: "QuickButtons",
                type: "int",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored slot values.
            migrationBuilder.DropColumn(
                name: "ShortcutSlot",
                table: "QuickButtons");
        }
    }
}
