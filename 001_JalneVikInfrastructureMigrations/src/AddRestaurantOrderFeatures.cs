/*
 * Adds order-related columns to existing tables and removes them again on rollback: Up adds two
 * boolean flags to Products, five columns to Sales and one to SaleItems, and Down drops the same
 * eight columns by name. Boolean and integer values use INTEGER store types, while the decimal and
 * the strings use TEXT.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261006140612_AddRestaurantOrderFeatures")]
    public class AddRestaurantOrderFeatures : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-null with a default of false, so rows already in Products count as not extra
            // once the column exists.
            migrationBuilder.AddColumn<bool>(
                name: "IsExtra",
                table: "Products",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Defaults to true rather than false, so every existing product becomes a parent after
            // upgrading.
            migrationBuilder.AddColumn<bool>(
                name: "IsParent",
                table: "Products",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);

            // The decimal is kept in a TEXT column, and existing sales receive 0 because the
            // column is non-null.
            migrationBuilder.AddColumn<decimal>(
                name: "ExtraPrice",
                table: "Sales",
                type: "TEXT",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<string>(
                name: "Flavor",
                table: "Sales",
                type: "TEXT",
                nullable: true);

            // Only a nullable integer column is added, with no foreign key or index created for it
            // here; existing sales get null.
            migrationBuilder.AddColumn<int>(
                name: "ParentSaleItemId",
                table: "Sales",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ClientColor",
                table: "Sales",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ClientENogaUuid",
                table: "Sales",
                type: "TEXT",
                nullable: true);

            // Unlike the other string columns, this one goes on SaleItems, not Sales.
            migrationBuilder.AddColumn<string>(
                name: "ContactName",
                table: "SaleItems",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values they hold, so rolling back loses data
            // written to them after Up ran.
            migrationBuilder.DropColumn(
                name: "IsExtra",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "IsParent",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "ExtraPrice",
                table: "Sales");

            migrationBuilder.DropColumn(
                name: "Flavor",
                table: "Sales");

            migrationBuilder.DropColumn(
                name: "ParentSaleItemId",
                table: "Sales");

            migrationBuilder.DropColumn(
                name: "ClientColor",
                table: "Sales");

            migrationBuilder.DropColumn(
                name: "ClientENogaUuid",
                table: "Sales");

            migrationBuilder.DropColumn(
                name: "ContactName",
                table: "SaleItems");
        }
    }
}
