/*
 * EF Core migration that adds a required integer EditVersion column to the ServiceOrder table in
 * Up and removes it in Down, so the two steps undo each other.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVik.Infrastructure.Data.JalneVikDbContext))]
    [Migration("20261103175259_AddServiceOrderEditVersion")]
    public partial class AddServiceOrderEditVersion : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 lets existing rows get a value that satisfies the non-null rule.
            migrationBuilder.AddColumn<int>(
                name: "EditVersion",
                table: "ServiceOrder",
                type: "int",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards its stored values, and reapplying Up resets every row
            // to 0.
            migrationBuilder.DropColumn(
                name: "EditVersion",
                table: "ServiceOrder");
        }
    }
}
