using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261020110628_AddProductVariants")]
    public partial class AddProductVariants : Migration
    {
    }
}
