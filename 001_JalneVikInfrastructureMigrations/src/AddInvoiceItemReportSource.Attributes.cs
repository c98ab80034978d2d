using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
	/// <inheritdoc />
	[DbContext(typeof(JalneVikDbContext))]
	[Migration("20261126000404_AddInvoiceItemReportSource")]
	public partial class AddInvoiceItemReportSource : Migration
	{
	}
}
