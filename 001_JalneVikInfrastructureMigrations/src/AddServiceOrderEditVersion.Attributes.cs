#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(Data.JalneVikDbContext))]
    [Migration("20261103175259_AddServiceOrderEditVersion")]
    /// <inheritdoc />
    public partial class AddServiceOrderEditVersion : Migration
    {
    }
}
