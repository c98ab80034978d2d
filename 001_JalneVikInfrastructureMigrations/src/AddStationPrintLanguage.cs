/*
 * Adds a nullable text column, PrintLanguage, to the WorkstationProfiles table when applied, and
 * Down drops it again so the schema can roll back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261014103535_AddStationPrintLanguage")]
    public class AddStationPrintLanguage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is nullable, existing rows get null and no default value is
            // required.
            migrationBuilder.AddColumn<string>(
                name: "PrintLanguage",
                table: "WorkstationProfiles",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values already stored in this column.
            migrationBuilder.DropColumn(
                name: "PrintLanguage",
                table: "WorkstationProfiles");
        }
    }
}
