/*
 * Entity Framework Core migration that adds a nullable integer column, InCoordinationOSNumber, to
 * ServiceOrders in Up and drops it in Down, so the two steps undo each other.
 */
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable
namespace JalneVik.Infrastructure.Migrations;
/// <inheritdoc />
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(JalneVik.Infrastructure.Data.JalneVikDbContext))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20261103175654_AddServiceOrderRework")]
public partial class AddServiceOrderRework : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Being nullable, the column can be added to existing rows without a default; they hold
        // null.
        migrationBuilder.AddColumn<int>(
            name: "InCoordinationOSNumber",
            table: "ServiceOrders",
            type: "INTEGER",
            nullable: true);
    }
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping discards any stored values; reapplying Up restores the column with nulls.
        migrationBuilder.DropColumn(
            name: "InCoordinationOSNumber",
            table: "ServiceOrders");
    }
}
