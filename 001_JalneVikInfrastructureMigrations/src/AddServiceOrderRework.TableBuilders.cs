using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261103175654_AddServiceOrderRework")]
    public partial class AddServiceOrderRework : Migration
    {
    }
}
