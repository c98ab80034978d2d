/*
 * Adds the ProductVariants table with one raw SQL statement in SQLite syntax when the migration is
 * applied. Each variant must belong to a product and may point to a color and a size.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    public partial class AddProductVariants : Migration
    {
        /// <summary>
        /// If the table already exists, the statement does nothing, so a differing existing schema
        /// is left as it is. Deleting a product also deletes its variants, but a color or size
        /// still used by a variant cannot be deleted. CreatedAt and UpdatedAt default to today's
        /// date as text, with no time part.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Проверяем существование таблицы перед ее созданием (для идемпотентности)
            migrationBuilder.Sql(@"
                CREATE TABLE IF NOT EXISTS ""ProductVariants"" (
                    ""Id"" INTEGER NOT NULL CONSTRAINT ""PK_ProductVariants"" PRIMARY KEY AUTOINCREMENT,
                    ""ProductId"" INTEGER NOT NULL,
                    ""ColorId"" INTEGER NULL,
                    ""SizeId"" INTEGER NULL,
                    ""Barcode"" TEXT NULL,
                    ""Sku"" TEXT NULL,
                    ""CreatedAt"" TEXT NOT NULL DEFAULT (date('now')),
                    ""UpdatedAt"" TEXT NOT NULL DEFAULT (date('now')),
                    CONSTRAINT ""FK_ProductVariants_Colors_ColorId"" FOREIGN KEY (""ColorId"") REFERENCES ""Colors"" (""Id"") ON DELETE RESTRICT,
                    CONSTRAINT ""FK_ProductVariants_Products_ProductId"" FOREIGN KEY (""ProductId"") REFERENCES ""Products"" (""Id"") ON DELETE CASCADE,
                    CONSTRAINT ""FK_ProductVariants_Sizes_SizeId"" FOREIGN KEY (""SizeId"") REFERENCES ""Sizes"" (""Id"") ON DELETE RESTRICT
                );
            ");
        }
    }
}
