using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    public partial class AllowNullProductOnInvoiceItem : Migration
    {
        #region Protected Types

        [Serializable]
        private sealed partial class A
        {
            #region Internal Methods

            internal void akc(EntityTypeBuilder s)
            {
                s.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());
                s.Property<System.Nullable<decimal>>(lc.ol.ht())
                .HasColumnType(lc.ol.dS());
                s.Property<System.Nullable<DateTime>>(lc.ol.hU())
                .HasColumnType(lc.ol.dP());
                s.Property<decimal>(lc.ol.hu())
                .HasColumnType(lc.ol.dS());
                s.Property<string>(lc.ol.FJ())
                .HasColumnType(lc.ol.dP());
                s.Property<DateTime>(lc.ol.ct())
                .HasColumnType(lc.ol.dP());
                s.Property<decimal>(lc.ol.hV())
                .HasColumnType(lc.ol.dS());
                s.Property<int>(lc.ol.cu())
                .HasColumnType(lc.ol.dK());
                s.Property<System.Nullable<decimal>>(lc.ol.hv())
                .HasColumnType(lc.ol.dS());

                s.HasKey(lc.ol.dM());

                s.HasIndex(lc.ol.ct());

                s.HasIndex(lc.ol.cu());

                s.ToTable(lc.ol.co());
            }

            internal void akc<TColumns>(CreateTableBuilder<TColumns> table)
            {
                table.PrimaryKey(lc.ol.hr(), Column<TColumns>("Id"));
                table.ForeignKey(lc.ol.hS(), Column<TColumns>("InvoiceItemId"), lc.ol.cr(), lc.ol.dM(), null, ReferentialAction.NoAction, ReferentialAction.Cascade);
                table.ForeignKey(lc.ol.hs(), Column<TColumns>("InvoiceId"), lc.ol.cP(), lc.ol.dM(), null, ReferentialAction.NoAction, ReferentialAction.Cascade);
                table.ForeignKey(lc.ol.hT(), Column<TColumns>("UserId"), lc.ol.cm(), lc.ol.dM(), null, ReferentialAction.NoAction, ReferentialAction.Cascade);
            }

            #endregion Internal Methods

            #region Private Methods

            private static Expression<Func<TColumns, object>> Column<TColumns>(string propertyName)
            {
                ParameterExpression parameter = Expression.Parameter(typeof(TColumns), lc.ol.Hy());
                return Expression.Lambda<Func<TColumns, object>>(Expression.Property(parameter, propertyName), parameter);
            }

            #endregion Private Methods
        }

        #endregion Protected Types
    }
}
