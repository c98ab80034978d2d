using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Data.JalneVikDbContext))]
    [Migration("20260130111156_AllowNullProductOnInvoiceItem")]
    public partial class AllowNullProductOnInvoiceItem : Migration
    {
    }
}
