/*
 * Creates two SQLite tables, logs and тащутивыдавали, in Up, and drops both again in Down, so
 * applying and then reverting leaves neither table behind. The тащутивыдавали table holds foreign
 * keys into сотрудники and тащуты. Those tables are not created here, so they must exist with an
 * Id column before rows can be written.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Sqlite:Autoincrement annotation makes the provider emit AUTOINCREMENT on Id, so
            // SQLite assigns ids itself and never hands out the id of a deleted row again.
            migrationBuilder.CreateTable(
                name: "logs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    timestamp = table.Column<DateTime>(type: "datetime", nullable: false),
                    level = table.Column<string>(type: "text", nullable: false),
                    message = table.Column<string>(type: "text", nullable: false),
                    exception = table.Column<string>(type: "text", nullable: true),
                    source = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key column; exception and source are the only columns that
                    // accept NULL.
                    table.PrimaryKey("PK_logs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "тащутивыдавали",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    НомерВыдачи = table.Column<int>(type: "integer", nullable: false),
                    ДатаВыдачи = table.Column<DateTime>(type: "datetime", nullable: false),
                    СотрудникОтдавшийId = table.Column<int>(type: "integer", nullable: false),
                    ТащутийId = table.Column<int>(type: "integer", nullable: false),
                    КоличествоВыдано = table.Column<int>(type: "integer", nullable: false),
                    Черновик = table.Column<bool>(type: "INTEGER", nullable: false),
                    Исправленный = table.Column<bool>(type: "INTEGER", nullable: false),
                    Комментарий = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_тащутивыдавали", x => x.Id);
                    // Restrict makes SQLite reject deleting a сотрудники row while a
                    // тащутивыдавали row still holds its Id, instead of removing or nulling those
                    // rows.
                    table.ForeignKey(
                        name: "FK_тащутивыдавали_сотрудники_СотрудникОтдавшийId",
                        column: x => x.СотрудникОтдавшийId,
                        principalTable: "сотрудники",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The same rule applies to тащуты: a referenced row cannot be deleted while
                    // its Id sits in ТащутийId.
                    table.ForeignKey(
                        name: "FK_тащутивыдавали_тащуты_ТащутийId",
                        column: x => x.ТащутийId,
                        principalTable: "тащуты",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table references the other, so their drop order does not matter. Dropping
            // the child table тащутивыдавали leaves сотрудники and тащуты untouched.
            migrationBuilder.DropTable(
                name: "logs");

            migrationBuilder.DropTable(
                name: "тащутивыдавали");
        }
    }
}
