using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

[DbContext(typeof(JalneVikDbContext))]
[Migration("20261110103851_FixCorruptedAuditTexts")]
public partial class FixCorruptedAuditTexts : Migration
{
}
