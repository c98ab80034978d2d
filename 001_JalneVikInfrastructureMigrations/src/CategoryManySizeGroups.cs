/*
 * Replaces the single SizeGroupId column on table Z.2.1.2 with a join table, Z.1.0.3, that holds
 * (CategoryId, SizeGroupId) pairs, so one category row can link to many size groups. Up builds the
 * join table, copies every existing link into it, and then removes the old column. Down puts the
 * column back, fills it from the join table, and then drops the table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class CategoryManySizeGroups : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Z.1.0.3",
                columns: table => new
                {
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: false),
                    SizeGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows each category and size group pair only once.
                    table.PrimaryKey("PK_13", x => new { x.CategoryId, x.SizeGroupId });
                    // Cascade deletes remove a link row when either its category or its size group
                    // is deleted.
                    table.ForeignKey(
                        name: "FK_12",
                        column: x => x.CategoryId,
                        principalTable: "Z.2.1.2",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_14",
                        column: x => x.SizeGroupId,
                        principalTable: "Z.5.2.2",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_14",
                table: "Z.1.0.3",
                column: "SizeGroupId");

            // This copy must run before the column is dropped below, or the data is lost. Rows
            // with a null SizeGroupId are skipped, so a category with Id 7 and SizeGroupId 3
            // becomes the row (7, 3).
            migrationBuilder.Sql(
                "INSERT OR IGNORE INTO [Z.1.0.3] (CategoryId, SizeGroupId) SELECT Id, SizeGroupId FROM [Z.2.1.2] WHERE SizeGroupId IS NOT NULL;");

            // The foreign key and the index both reference the column, so they are dropped before
            // it.
            migrationBuilder.DropForeignKey(
                name: "FK_15",
                table: "Z.2.1.2");

            migrationBuilder.DropIndex(
                name: "IX_18",
                table: "Z.2.1.2");

            migrationBuilder.DropColumn(
                name: "SizeGroupId",
                table: "Z.2.1.2");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(
                name: "SizeGroupId",
                table: "Z.2.1.2",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_18",
                table: "Z.2.1.2",
                column: "SizeGroupId");

            migrationBuilder.AddForeignKey(
                name: "FK_15",
                table: "Z.2.1.2",
                column: "SizeGroupId",
                principalTable: "Z.5.2.2",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);

            // A category with several links gets one of them, and LIMIT 1 has no ORDER BY to
            // decide which. A category with no link gets NULL.
            migrationBuilder.Sql(
                "UPDATE [Z.2.1.2] SET SizeGroupId = (SELECT SizeGroupId FROM [Z.1.0.3] WHERE [Z.1.0.3].CategoryId = [Z.2.1.2].Id LIMIT 1);");

            migrationBuilder.DropTable(
                name: "Z.1.0.3");
        }
    }
}
