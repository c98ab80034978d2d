/*
 * Describes, through Entity Framework Core's model builder API, the shape of eleven tables for the
 * AddInvoiceItemReportSource migration. Each method of the nested class A takes one entity builder
 * and, on it alone, declares columns with their CLR types and store types, then the primary key,
 * any indexes and finally the table name. The methods share no state and do not call one another.
 * All names and type strings come from calls on lc.ol, so a change to one of those return values
 * reaches every table that uses it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

/// <inheritdoc />
public partial class AddInvoiceItemReportSource : Migration
{
    private sealed partial class A
    {
        /// <summary>
        /// Configures one table: an identity key, a required string capped at 64 characters that
        /// must be unique, and several nullable integer columns, each with its own index.
        /// </summary>
        internal void Q(EntityTypeBuilder ba)
        {
            // ValueGeneratedOnAdd tells EF Core that the database supplies this value on insert.
            // The same dM name is then passed to HasKey, which makes it the primary key. The same
            // dM/dK pair opens every method in this class.
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            // IsRequired makes the column non-nullable. HasMaxLength(64) sets a length limit that
            // the database can enforce, so longer values can fail on save.
            ba.Property<string>(lc.ol.Dj()).IsRequired()
               .HasColumnType(lc.ol.dP()).HasMaxLength(64);
            // The int? type maps to a nullable column. A row may therefore leave this column
            // empty, while the non-nullable int and bool columns must always hold a value.
            ba.Property<int?>(lc.ol.fr())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime>(lc.ol.Hl())
               .HasColumnType(lc.ol.dP());
            ba.Property<bool>(lc.ol.DL())
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.eF())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.Id())
               .HasColumnType(lc.ol.HZ());
            ba.Property<int>(lc.ol.Db())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal?>(lc.ol.ET())
               .HasColumnType(lc.ol.dS());
            ba.Property<decimal>(lc.ol.Ib())
               .HasColumnType(lc.ol.HZ());
            ba.Property<decimal?>(lc.ol.EZ())
               .HasColumnType(lc.ol.dS());
            ba.Property<int?>(lc.ol.fy())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.fZ())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.fT())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime?>(lc.ol.hw())
               .HasColumnType(lc.ol.dP());
            ba.Property<decimal?>(lc.ol.Ey())
               .HasColumnType(lc.ol.dS());

            ba.HasKey(lc.ol.dM());

            // The unique index rejects a second row with the same value. For example, inserting
            // two rows that both hold the same 64-character code makes the second SaveChanges
            // fail.
            ba.HasIndex(lc.ol.Dj())
               .IsUnique();

            ba.HasIndex(lc.ol.fr());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.fy());

            ba.HasIndex(lc.ol.fZ());

            ba.HasIndex(lc.ol.fT());

            // ToTable is called last. Up to here, the method has described the shape of the table
            // only through the names passed to the builder.
            ba.ToTable(lc.ol.fO());
        }
        /// <summary>
        /// Configures a table keyed by an identity column, with indexes on two integer columns and
        /// a composite index on two date columns.
        /// </summary>
        internal void q(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.dq())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime>(lc.ol.Hl())
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.dp())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.dQ())
               .HasColumnType(lc.ol.dP());
            ba.Property<decimal>(lc.ol.Ih())
               .HasColumnType(lc.ol.dS());
            ba.Property<DateTime?>(lc.ol.DO())
               .HasColumnType(lc.ol.dP());
            ba.Property<bool>(lc.ol.DL())
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.Ff())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.cv()).IsRequired()
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.Db())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.fM())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime>(lc.ol.Dn())
               .HasColumnType(lc.ol.dP());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.fM());

            // A composite index keeps its columns in this order: Dn first, then DO. Queries that
            // filter on Dn, or on Dn and DO together, can use it. A filter on DO alone generally
            // cannot seek on it.
            ba.HasIndex(lc.ol.Dn(), lc.ol.DO());

            ba.ToTable(lc.ol.cO());
        }
        /// <summary>
        /// Configures a table whose string Dr column is required and unique. Ds and cu are indexed
        /// separately.
        /// </summary>
        internal void R(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.Ej())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.FJ())
               .HasColumnType(lc.ol.dP());
            ba.Property<DateTime>(lc.ol.Dq())
               .HasColumnType(lc.ol.dP());
            ba.Property<string>(lc.ol.Dr()).IsRequired()
               .HasColumnType(lc.ol.dP());
            ba.Property<decimal>(lc.ol.ds())
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.EK())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime?>(lc.ol.II())
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.DI())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.Ds())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.IA())
               .HasColumnType(lc.ol.dS());
            ba.Property<int>(lc.ol.cu())
               .HasColumnType(lc.ol.dK());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Dq());

            // Uniqueness here is on Dr alone, so two rows may share any other column but never the
            // same Dr value.
            ba.HasIndex(lc.ol.Dr())
               .IsUnique();

            ba.HasIndex(lc.ol.Ds());

            ba.HasIndex(lc.ol.cu());

            ba.ToTable(lc.ol.cp());
        }
        /// <summary>
        /// A small table with a required string, two flags, a decimal and an indexed integer, Dp,
        /// keyed by identity.
        /// </summary>
        internal void r(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.Ej())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.hX())
               .HasColumnType(lc.ol.dS());
            ba.Property<string>(lc.ol.iI())
               .IsRequired()
               .HasColumnType(lc.ol.dP());
            ba.Property<bool>(lc.ol.ii())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.Dp())
               .HasColumnType(lc.ol.dK());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Dp());

            ba.ToTable(lc.ol.EP());
        }
        /// <summary>
        /// Configures a table with one defaulted string column, several decimal amounts and four
        /// indexed integer columns, two of them nullable.
        /// </summary>
        internal void S(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            // Combined with HasDefaultValue, ValueGeneratedOnAdd means that when an inserted
            // entity leaves this property at its CLR default (null for a string), EF Core omits it
            // and the database default from eJ applies.
            ba.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ());
            ba.Property<decimal>(lc.ol.ES())
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.Db())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.Dc())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.fM())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.Dp())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.Ib())
               .HasColumnType(lc.ol.HZ());
            ba.Property<decimal>(lc.ol.Ii())
               .HasColumnType(lc.ol.HZ());
            ba.Property<decimal>(lc.ol.IA())
               .HasColumnType(lc.ol.dS());
            ba.Property<decimal>(lc.ol.gF())
               .HasColumnType(lc.ol.dS());
            ba.Property<string?>(lc.ol.Es())
               .HasColumnType(lc.ol.dP());
            ba.Property<string?>(lc.ol.fm())
               .HasColumnType(lc.ol.dP());
            ba.Property<string?>(lc.ol.fN())
               .HasColumnType(lc.ol.dP());

            // The four HasIndex calls below each cover a single column, so a query filtering on
            // two of them together has no composite index to use.
            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.Dc());

            ba.HasIndex(lc.ol.fM());

            ba.HasIndex(lc.ol.Dp());

            ba.ToTable(lc.ol.cS());
        }
        /// <summary>
        /// Configures a table with two required strings, several optional ones, a mix of nullable
        /// and non-nullable integers, and indexes on eP, DU and Db.
        /// </summary>
        internal void s(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.eP())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.IJ())
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.DU())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.eY())
               .HasColumnType(lc.ol.dP());
            ba.Property<bool>(lc.ol.DL())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.Ij()).IsRequired()
               .HasColumnType(lc.ol.dP());
            ba.Property<string>(lc.ol.cv()).IsRequired()
               .HasColumnType(lc.ol.dP());
            ba.Property<string>(lc.ol.IK())
               .HasColumnType(lc.ol.dP());
            ba.Property<string>(lc.ol.Ik())
               .HasColumnType(lc.ol.dP());
            // Here Db is int?, whereas the other tables declare it as int, so in this table the
            // column allows null.
            ba.Property<int?>(lc.ol.Db())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.EZ())
               .HasColumnType(lc.ol.dS());
            ba.Property<int?>(lc.ol.Fe())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.Ey())
               .HasColumnType(lc.ol.dS());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.eP());

            ba.HasIndex(lc.ol.DU());

            ba.HasIndex(lc.ol.Db());

            ba.ToTable(lc.ol.cL());
        }
        /// <summary>
        /// Configures a table with a required name capped at 150 characters, two flags, decimal
        /// amounts and an index on the nullable eP column.
        /// </summary>
        internal void T(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.eP())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.JZ())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.Jz())
               .HasColumnType(lc.ol.dS());
            ba.Property<DateTime>(lc.ol.Hl())
               .HasColumnType(lc.ol.dP());
            ba.Property<int?>(lc.ol.jA())
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.DL())
               .HasColumnType(lc.ol.dK());
            ba.Property<bool>(lc.ol.eF())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.cv()).IsRequired()
               .HasColumnType(lc.ol.dP())
               .HasMaxLength(150);
            ba.Property<decimal>(lc.ol.Ji())
               .HasColumnType(lc.ol.dS());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.eP());

            ba.ToTable(lc.ol.GD());
        }
        /// <summary>
        /// Shares the cv column (required, at most 150 characters) and the Ji decimal column with
        /// the previous table, and adds two integer columns, indexing GP.
        /// </summary>
        internal void t(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.cv()).IsRequired()
               .HasColumnType(lc.ol.dP())
               .HasMaxLength(150);
            ba.Property<decimal>(lc.ol.Ji())
               .HasColumnType(lc.ol.dS());
            ba.Property<int>(lc.ol.GP())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.JN())
               .HasColumnType(lc.ol.dK());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.GP());

            ba.ToTable(lc.ol.gf());
        }
        /// <summary>
        /// The smallest table here: an identity key, two indexed integers and one decimal amount.
        /// </summary>
        internal void U(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.Db())
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.Ib())
               .HasColumnType(lc.ol.HZ());
            ba.Property<int>(lc.ol.gI())
               .HasColumnType(lc.ol.dK());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.gI());

            ba.ToTable(lc.ol.gG());
        }
        /// <summary>
        /// Configures the widest table in this class. It has an optimistic-concurrency column, a
        /// unique long column, length-limited strings and six indexed foreign-style integer
        /// columns.
        /// </summary>
        internal void u(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<decimal>(lc.ol.gk())
               .HasColumnType(lc.ol.dS());
            ba.Property<int?>(lc.ol.Gf())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.jj()).HasMaxLength(100)
               .HasColumnType(lc.ol.dP());
            ba.Property<DateTime?>(lc.ol.hU())
               .HasColumnType(lc.ol.dP());
            ba.Property<DateTime>(lc.ol.Hl())
               .HasColumnType(lc.ol.dP());
            ba.Property<int?>(lc.ol.jK())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.cx())
               .HasColumnType(lc.ol.dK());
            // As a concurrency token, gd's original value is added to the WHERE clause of each
            // UPDATE and DELETE. If another writer changed it first, zero rows match and EF Core
            // throws DbUpdateConcurrencyException. The value changes only when application code
            // changes it.
            ba.Property<int>(lc.ol.gd())
               .IsConcurrencyToken()
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.cy())
               .HasColumnType(lc.ol.dK());
            // This limit of 2000 characters is stricter than in the R table, where the same FJ
            // name is declared without any length limit.
            ba.Property<string?>(lc.ol.FJ()).HasMaxLength(2000)
               .HasColumnType(lc.ol.dP());
            ba.Property<long>(lc.ol.Dr())
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.gE())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.GO())
               .HasColumnType(lc.ol.dK());
            ba.Property<DateTime?>(lc.ol.Gv())
               .HasColumnType(lc.ol.dP());
            ba.Property<decimal>(lc.ol.IA())
               .HasColumnType(lc.ol.dS());
            ba.Property<DateTime?>(lc.ol.hw())
               .HasColumnType(lc.ol.dP());
            ba.Property<int?>(lc.ol.Gq())
               .HasColumnType(lc.ol.dK());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Gf());

            ba.HasIndex(lc.ol.cx());

            ba.HasIndex(lc.ol.cy());

            // The unique index on Dr means no two rows may share that long value.
            ba.HasIndex(lc.ol.Dr())
               .IsUnique();

            ba.HasIndex(lc.ol.GO());

            ba.HasIndex(lc.ol.Gq());

            ba.ToTable(lc.ol.GJ());
        }
        /// <summary>
        /// Configures a table with two required, length-limited strings (100 and 500 characters)
        /// and indexes on Gl and Gm.
        /// </summary>
        internal void V(EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
               .HasColumnType(lc.ol.dK());
            ba.Property<int?>(lc.ol.Gl())
               .HasColumnType(lc.ol.dK());
            // IsRequired together with HasMaxLength(100) means the column can hold neither null
            // nor a value longer than 100 characters.
            ba.Property<string>(lc.ol.jk()).IsRequired().HasMaxLength(100)
               .HasColumnType(lc.ol.dP());
            ba.Property<int>(lc.ol.Gm())
               .HasColumnType(lc.ol.dK());
            ba.Property<int>(lc.ol.JN())
               .HasColumnType(lc.ol.dK());
            ba.Property<string>(lc.ol.Il()).IsRequired().HasMaxLength(500)
               .HasColumnType(lc.ol.dP());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Gl());

            ba.HasIndex(lc.ol.Gm());

            // The table name comes from Gj, like every other name in this method, so renaming the
            // table means changing what lc.ol returns, not this call.
            ba.ToTable(lc.ol.Gj());
        }
    }
}
