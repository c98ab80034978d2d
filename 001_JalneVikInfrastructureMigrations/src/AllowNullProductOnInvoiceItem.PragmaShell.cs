#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AllowNullProductOnInvoiceItem : Migration
    {
    }
}
