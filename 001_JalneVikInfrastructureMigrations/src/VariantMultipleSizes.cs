/*
 * Lets each product variant refer to a second and a third size. Up adds two optional size
 * reference columns to ProductVariants, indexes each, and links each to Sizes.Id. Down removes the
 * same objects in reverse dependency order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261021150323_VariantMultipleSizes")]
    public class VariantMultipleSizes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing variant rows need no value and keep null,
            // meaning no second size.
            migrationBuilder.AddColumn<int>(
                name: "SecondSizeId",
                table: "ProductVariants",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "ThirdSizeId",
                table: "ProductVariants",
                type: "INTEGER",
                nullable: true);

            // Each reference column gets its own index, with the same name that Down drops.
            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_SecondSizeId",
                table: "ProductVariants",
                column: "SecondSizeId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_ThirdSizeId",
                table: "ProductVariants",
                column: "ThirdSizeId");

            // Restrict makes deleting a Sizes row fail while any variant still names it in this
            // column. Null values are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductVariants_Sizes_SecondSizeId",
                table: "ProductVariants",
                column: "SecondSizeId",
                principalTable: "Sizes",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Same rule for the third size: a referenced Sizes row cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductVariants_Sizes_ThirdSizeId",
                table: "ProductVariants",
                column: "ThirdSizeId",
                principalTable: "Sizes",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Foreign keys go first because a column cannot be dropped while a constraint still
            // refers to it. Indexes are dropped before their columns for the same reason.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductVariants_Sizes_SecondSizeId",
                table: "ProductVariants");

            migrationBuilder.DropForeignKey(
                name: "FK_ProductVariants_Sizes_ThirdSizeId",
                table: "ProductVariants");

            migrationBuilder.DropIndex(
                name: "IX_ProductVariants_SecondSizeId",
                table: "ProductVariants");

            migrationBuilder.DropIndex(
                name: "IX_ProductVariants_ThirdSizeId",
                table: "ProductVariants");

            // Dropping the columns discards every stored second and third size. Running Up again
            // restores the columns only as null.
            migrationBuilder.DropColumn(
                name: "SecondSizeId",
                table: "ProductVariants");

            migrationBuilder.DropColumn(
                name: "ThirdSizeId",
                table: "ProductVariants");
        }
    }
}
