using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(global::JalneVik.Infrastructure.Data.JalneVikDbContext))]
    [Migration("20261110103851_FixCorruptedAuditTexts")]
    public partial class FixCorruptedAuditTexts : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rename "Созданиеи изменениеи брендов" to "Создание и изменение брендов"
            migrationBuilder.Sql(@"
                UPDATE ""AuditLogs"" 
                SET ""Action"" = 'Создание и изменение брендов' 
                WHERE ""Action"" = 'Созданиеи изменениеи брендов';
            ");

            // Rename "ВДобавлениеоборудования" to "Добавление оборудования"
            migrationBuilder.Sql(@"
                UPDATE ""AuditLogs"" 
                SET ""Action"" = 'Добавление оборудования' 
                WHERE ""Action"" = 'ВДобавлениеоборудования';
            ");

            // Rename "Програмнаяблокировкаихпепользования" to "Программная блокировка их использования"
            migrationBuilder.Sql(@"
                UPDATE ""AuditLogs"" 
                SET ""Action"" = 'Программная блокировка их использования' 
                WHERE ""Action"" = 'Програмнаяблокировкаихпепользования';
            ");

            // Rename "ВидEquipmentType" to "Вид EquipmentType"
            migrationBuilder.Sql(@"
                UPDATE ""AuditLogs"" 
                SET ""EntityName"" = 'Вид EquipmentType' 
                WHERE ""EntityName"" = 'ВидEquipmentType';
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Left empty because this is a data correction audit log migration.
        }
    }
}
