/*
 * Applies and reverts one EF Core schema change for JalneVikDbContext on SQLite, and EF Core
 * orders it among the context's migrations by the id in its attribute. Up adds two nullable
 * columns to SolicitudServicio, creates EnvioEjemplo as a child of SolicitudServicio and
 * ProgramacionEntregaEjemplo as a child of EnvioEjemplo, builds indexes, and links the new product
 * column to Producto last. Down removes the foreign key, both tables, the index and the two
 * columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;
using System;


namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261102191253_AddServiceDelivery")]
    public partial class AddServiceDelivery : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing SolicitudServicio rows need no default and simply hold null;
            // it must stay nullable for the SetNull rule added at the end of Up.
            migrationBuilder.AddColumn<int>(
                name: "IdProductoEjemplo",
                table: "SolicitudServicio",
                type: "INTEGER",
                nullable: true);

            // SQLite has no date type, so the SQLite provider keeps DateTime values in a TEXT
            // column.
            migrationBuilder.AddColumn<DateTime>(
                name: "FechaEntregaEjemplo",
                table: "SolicitudServicio",
                type: "TEXT",
                nullable: true);

            // The Autoincrement annotation lets SQLite assign IdEnvioEjemplo on insert; IsDeleted
            // falls back to false when an insert leaves it out.
            migrationBuilder.CreateTable(
                name: "EnvioEjemplo",
                columns: table => new
                {
                    IdEnvioEjemplo = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IdSolicitudServicio = table.Column<int>(type: "INTEGER", nullable: false),
                    Cantidad = table.Column<int>(type: "INTEGER", nullable: false),
                    FechaEnvioEjemplo = table.Column<DateTime>(type: "TEXT", nullable: false),
                    SyncId = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EnvioEjemplo", x => x.IdEnvioEjemplo);
                    // Restrict means deleting a SolicitudServicio that still has EnvioEjemplo rows
                    // fails instead of removing them.
                    table.ForeignKey(
                        name: "FK_EnvioEjemplo_SolicitudServicio_IdSolicitudServicio",
                        column: x => x.IdSolicitudServicio,
                        principalTable: "SolicitudServicio",
                        principalColumn: "IdSolicitudServicio",
                        onDelete: ReferentialAction.Restrict);
                });

            // Created after EnvioEjemplo because its foreign key names that table as principal.
            migrationBuilder.CreateTable(
                name: "ProgramacionEntregaEjemplo",
                columns: table => new
                {
                    IdProgramacionEntrega = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IdEnvioEjemplo = table.Column<int>(type: "INTEGER", nullable: false),
                    FechaEstimada = table.Column<DateTime>(type: "TEXT", nullable: false),
                    FechaReal = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProgramacionEntregaEjemplo", x => x.IdProgramacionEntrega);
                    // Cascade means deleting an EnvioEjemplo row also deletes every
                    // ProgramacionEntregaEjemplo row that points to it.
                    table.ForeignKey(
                        name: "FK_ProgramacionEntregaEjemplo_EnvioEjemplo_IdEnvioEjemplo",
                        column: x => x.IdEnvioEjemplo,
                        principalTable: "EnvioEjemplo",
                        principalColumn: "IdEnvioEjemplo",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexing the foreign key columns lets joins and the delete checks of the referential
            // actions find child rows without a full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_SolicitudServicio_IdProductoEjemplo",
                table: "SolicitudServicio",
                column: "IdProductoEjemplo");

            migrationBuilder.CreateIndex(
                name: "IX_EnvioEjemplo_IdSolicitudServicio",
                table: "EnvioEjemplo",
                column: "IdSolicitudServicio");

            migrationBuilder.CreateIndex(
                name: "IX_ProgramacionEntregaEjemplo_IdEnvioEjemplo",
                table: "ProgramacionEntregaEjemplo",
                column: "IdEnvioEjemplo");

            migrationBuilder.CreateIndex(
                name: "IX_ProgramacionEntregaEjemplo_IdEnvioEjemplo_FechaEstimada",
                table: "ProgramacionEntregaEjemplo",
                column: "FechaEstimada");

            // Added after the column and its index exist; with SetNull, deleting Producto 7 sets
            // IdProductoEjemplo to null in each SolicitudServicio row that held 7, and those rows
            // stay.
            migrationBuilder.AddForeignKey(
                name: "FK_SolicitudServicio_Producto_IdProductoEjemplo",
                table: "SolicitudServicio",
                column: "IdProductoEjemplo",
                principalTable: "Producto",
                principalColumn: "IdProducto",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first so that nothing still refers to IdProductoEjemplo when
            // that column is dropped below.
            migrationBuilder.DropForeignKey(
                name: "FK_SolicitudServicio_Producto_IdProductoEjemplo",
                table: "SolicitudServicio");

            migrationBuilder.DropTable(
                name: "EnvioEjemplo");

            migrationBuilder.DropTable(
                name: "ProgramacionEntregaEjemplo");

            // The index on IdProductoEjemplo is removed before the column it covers.
            migrationBuilder.DropIndex(
                name: "IX_SolicitudServicio_IdProductoEjemplo",
                table: "SolicitudServicio");

            migrationBuilder.DropColumn(
                name: "IdProductoEjemplo",
                table: "SolicitudServicio");

            migrationBuilder.DropColumn(
                name: "FechaEntregaEjemplo",
                table: "SolicitudServicio");
        }
    }
}
