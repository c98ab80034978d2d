/*
 * Adds two columns to the Products table, a boolean flag and a nullable JSON text column for
 * variants. Down removes both columns again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddProductVariants : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so rows that already exist need the default, and every
            // one of them gets false.
            migrationBuilder.AddColumn<bool>(
                name: "HasVariants",
                table: "Products",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The column is nullable, so existing rows get NULL and no default is needed.
            migrationBuilder.AddColumn<string>(
                name: "VariantsJson",
                table: "Products",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any stored variant data, and running Up again brings
            // back only empty columns.
            migrationBuilder.DropColumn(
                name: "HasVariants",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "VariantsJson",
                table: "Products");
        }
    }
}
