/*
 * Creates the ServiceFaults table, which ties each fault to a service order and optionally to a
 * status, then runs raw SQL that replaces the zero date value with the current time. Column store
 * types and constraint names come from lc.ol calls.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddServiceOrders : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only StatusId, Priority, ReportedBy and Description accept nulls. Title and
            // ReportedBy are capped at 100 characters and Description at 500.
            migrationBuilder.CreateTable(
                name: "ServiceFaults",
                columns: table => new
                {
                    Id = table.Column<int>(type: lc.ol.dK(), nullable: false)
                        .Annotation(lc.ol.Hx(), true),
                    ServiceOrderId = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    StatusId = table.Column<int>(type: lc.ol.dK(), nullable: true),
                    Title = table.Column<string>(type: lc.ol.dP(), maxLength: 100, nullable: false),
                    ReportedAt = table.Column<DateTime>(type: lc.ol.dP(), nullable: false),
                    Priority = table.Column<int>(type: lc.ol.dK(), nullable: true),
                    ReportedBy = table.Column<string>(type: lc.ol.dP(), maxLength: 100, nullable: true),
                    Description = table.Column<string>(type: lc.ol.dP(), maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey(lc.ol.jG(), x => x.Id);
                    // StatusId must stay nullable, because deleting the referenced row sets this
                    // column to null rather than removing the fault.
                    table.ForeignKey(
                        name: lc.ol.jg(),
                        column: x => x.StatusId,
                        principalTable: lc.ol.Gd(),
                        principalColumn: lc.ol.dM(),
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a service order also deletes every fault that references it.
                    table.ForeignKey(
                        name: lc.ol.jH(),
                        column: x => x.ServiceOrderId,
                        principalTable: lc.ol.GJ(),
                        principalColumn: lc.ol.dM(),
                        onDelete: ReferentialAction.Cascade);
                });

            // 5. Fill Historical Data Dates
            migrationBuilder.Sql(@"UPDATE ServiceOrders SET CreatedAt = datetime('now') WHERE CreatedAt = '0001-01-01 00:00:00';");
            // Only rows whose ReportedAt equals 0001-01-01 00:00:00, the DateTime minimum, receive
            // datetime('now'). Rows with any other date are left unchanged.
            migrationBuilder.Sql(@"UPDATE ServiceFaults SET ReportedAt = datetime('now') WHERE ReportedAt = '0001-01-01 00:00:00';");
        }
    }
}
