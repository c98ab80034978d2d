/*
 * Up adds three nullable integer columns to the table named by ol.dm(), indexes two of them and
 * links those two by foreign key to the ol.dM() column of tables ol.cR() and ol.cP(). Down undoes
 * these steps in reverse dependency order.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using ol = lc.ol;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddRootStructuralLinks : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
      // Nullable, so rows already in the table get null and the column needs no default value.
      migrationBuilder.AddColumn<int>(
                name: ol.Ez(),
                table: ol.dm(),
                type: ol.dK(),
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: ol.cy(),
                table: ol.dm(),
                type: ol.dK(),
                nullable: true);

            // This third column gets no index and no foreign key in either direction.
            migrationBuilder.AddColumn<int>(
                name: ol.eA(),
                table: ol.dm(),
                type: ol.dK(),
                nullable: true);

            migrationBuilder.CreateIndex(
                name: ol.ea(),
                table: ol.dm(),
                column: ol.Ez());

            migrationBuilder.CreateIndex(
                name: ol.eB(),
                table: ol.dm(),
                column: ol.cy());

            // With NoAction the database leaves referencing rows unchanged, so it rejects deleting
            // a principal row that is still referenced.
            migrationBuilder.AddForeignKey(
                name: ol.eb(),
                table: ol.dm(),
                column: ol.Ez(),
                principalTable: ol.cR(),
                principalColumn: ol.dM(),
                onDelete: ReferentialAction.NoAction);

            migrationBuilder.AddForeignKey(
                name: ol.eC(),
                table: ol.dm(),
                column: ol.cy(),
                principalTable: ol.cP(),
                principalColumn: ol.dM(),
                onDelete: ReferentialAction.NoAction);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
      // Foreign keys are dropped first, then indexes, then columns, because the keys and indexes
      // depend on the columns being removed.
      migrationBuilder.DropForeignKey(
                name: ol.eb(),
                table: ol.dm());

            migrationBuilder.DropForeignKey(
                name: ol.eC(),
                table: ol.dm());

            migrationBuilder.DropIndex(
                name: ol.ea(),
                table: ol.dm());

            migrationBuilder.DropIndex(
                name: ol.eB(),
                table: ol.dm());

            // The same three columns that Up added are removed.
            migrationBuilder.DropColumn(
                name: ol.Ez(),
                table: ol.dm());

            migrationBuilder.DropColumn(
                name: ol.cy(),
                table: ol.dm());

            migrationBuilder.DropColumn(
                name: ol.eA(),
                table: ol.dm());
        }
    }
}
