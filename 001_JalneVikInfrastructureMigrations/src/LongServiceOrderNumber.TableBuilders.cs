/*
 * Declares the shapes of a set of relational tables for Entity Framework Core inside the
 * LongServiceOrderNumber migration class. Each method of the nested class A receives a non-generic
 * EntityTypeBuilder and declares columns on it by name, with a CLR type, nullability, length and
 * store type. It then declares the primary key, the indexes and the table name. Every column name,
 * store type, table name and the single default value come from calls on lc.ol rather than
 * literals. The methods keep no fields of their own, and each one touches only the builder it is
 * given.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

/// <inheritdoc />
public partial class LongServiceOrderNumber : Migration
{
    private sealed partial class A
    {
        internal void Q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            // ValueGeneratedOnAdd on the key means EF Core leaves the value to the database on
            // insert and reads the generated number back. Every method in A opens with this same
            // key column.
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.Dj())
                .IsRequired()
                .HasMaxLength(64)
                .HasColumnType(lc.ol.dP());

            // An int? maps to a nullable column. Value-typed properties such as the bools and
            // decimals are non-nullable without any call, so IsRequired appears only on string
            // columns.
            ba.Property<int?>(lc.ol.fr())
                .HasColumnType(lc.ol.dK());

            ba.Property<DateTime>(lc.ol.Hl())
                .HasColumnType(lc.ol.dP());

            ba.Property<bool>(lc.ol.DL())
                .HasColumnType(lc.ol.dK());

            ba.Property<bool>(lc.ol.eF())
                .HasColumnType(lc.ol.dK());

            // Non-nullable decimals in this table take their store type from HZ(), while the
            // nullable decimals below take it from dS(). Editing one of those calls changes every
            // column that uses it, across all methods.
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

            // HasKey and each HasIndex name properties declared earlier in this method through the
            // same lc.ol calls. Renaming a property therefore means changing the call in the
            // Property line and in every key or index that uses it.
            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Dj())
                .IsUnique();

            ba.HasIndex(lc.ol.fr());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.fy());

            ba.HasIndex(lc.ol.fZ());

            ba.HasIndex(lc.ol.fT());

            ba.ToTable(lc.ol.fO());
        }

        /// <summary>
        /// Declares a table with a required, unbounded string cv and a composite index on Dn
        /// followed by DO, besides single-column indexes on Db and the nullable fM.
        /// </summary>
        internal void q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<int>(lc.ol.dq())
                .HasColumnType(lc.ol.dK());

            ba.Property<DateTime>(lc.ol.Hl())
                .HasColumnType(lc.ol.dP());

            ba.Property<int>(lc.ol.dp())
                .HasColumnType(lc.ol.dK());

            // This decimal takes its store type from dP(), the same call used for the string and
            // DateTime columns, not from dS() or HZ().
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

            ba.Property<string>(lc.ol.cv())
                .IsRequired()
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

            // Dn is the leading column of this composite index, so the order of the two arguments
            // decides which column the index is sorted by first.
            ba.HasIndex(lc.ol.Dn(), lc.ol.DO());

            ba.ToTable(lc.ol.cO());
        }

        /// <summary>
        /// Declares a table whose required string Dr has a unique index, with plain indexes on Dq,
        /// Ds and cu. Under #nullable disable a string without IsRequired, such as FJ, maps to a
        /// nullable column.
        /// </summary>
        internal void R(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<bool>(lc.ol.Ej())
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.FJ())
                .HasColumnType(lc.ol.dP());

            ba.Property<DateTime>(lc.ol.Dq())
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.Dr())
                .IsRequired()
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

            ba.HasIndex(lc.ol.Dr())
                .IsUnique();

            ba.HasIndex(lc.ol.Ds());

            ba.HasIndex(lc.ol.cu());

            ba.ToTable(lc.ol.cp());
        }

        /// <summary>
        /// Declares a small table with a required string iI, two bools, a decimal stored through
        /// dS() and an int Dp that carries the only index besides the key.
        /// </summary>
        internal void r(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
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
        /// Declares a table with four indexed int columns (Db, the nullable Dc and fM, and Dp),
        /// several decimals split across the dP(), HZ() and dS() store types, and three optional
        /// strings.
        /// </summary>
        internal void S(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            // With ValueGeneratedOnAdd and HasDefaultValue, EF Core omits this column from the
            // INSERT when the property is still null, and the database fills in the default from
            // eJ(). A non-null value is sent unchanged. Because the column is also required, that
            // database default is what lets an unset value satisfy the NOT NULL column.
            ba.Property<string>(lc.ol.ee())
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dP())
                .HasDefaultValue(lc.ol.eJ());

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

            ba.Property<string>(lc.ol.Es())
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.fm())
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.fN())
                .HasColumnType(lc.ol.dP());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Db());

            ba.HasIndex(lc.ol.Dc());

            ba.HasIndex(lc.ol.fM());

            ba.HasIndex(lc.ol.Dp());

            ba.ToTable(lc.ol.cS());
        }

        /// <summary>
        /// Here Db is an int?, so its column and index allow nulls, unlike the non-nullable Db in
        /// Q, q, S and U. EZ and Ey are non-nullable decimals here, whereas Q declares both as
        /// decimal?.
        /// </summary>
        internal void s(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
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

            // Ij and cv are the only required strings in this table. IJ, eY, IK and Ik stay
            // nullable because #nullable disable leaves strings optional by default.
            ba.Property<string>(lc.ol.Ij())
                .IsRequired()
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.cv())
                .IsRequired()
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.IK())
                .HasColumnType(lc.ol.dP());

            ba.Property<string>(lc.ol.Ik())
                .HasColumnType(lc.ol.dP());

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
        /// Declares a table whose required string cv is capped at 150 characters, with a single
        /// index on the nullable eP. The method t below shares the cv and Ji columns with the same
        /// limits.
        /// </summary>
        internal void T(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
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

            ba.Property<string>(lc.ol.cv())
                .IsRequired()
                .HasMaxLength(150)
                .HasColumnType(lc.ol.dP());

            ba.Property<decimal>(lc.ol.Ji())
                .HasColumnType(lc.ol.dS());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.eP());

            ba.ToTable(lc.ol.GD());
        }

        /// <summary>
        /// Declares a table with the same 150-character cv and Ji decimal as T, plus an indexed int
        /// GP and an unindexed int JN.
        /// </summary>
        internal void t(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.cv())
                .IsRequired()
                .HasMaxLength(150)
                .HasColumnType(lc.ol.dP());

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
        /// Declares the smallest table: an int Db and an int gI, both indexed, and a decimal Ib
        /// stored through HZ().
        /// </summary>
        internal void U(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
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
        /// Declares a table with a concurrency token, a uniquely indexed long Dr and indexes on Gf,
        /// cx, cy, GO and Gq. Of those, only GO is non-nullable.
        /// </summary>
        internal void u(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<decimal>(lc.ol.gk())
                .HasColumnType(lc.ol.dS());

            ba.Property<int?>(lc.ol.Gf())
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.jj())
                .HasMaxLength(100)
                .HasColumnType(lc.ol.dP());

            ba.Property<DateTime?>(lc.ol.hU())
                .HasColumnType(lc.ol.dP());

            ba.Property<DateTime>(lc.ol.Hl())
                .HasColumnType(lc.ol.dP());

            ba.Property<int?>(lc.ol.jK())
                .HasColumnType(lc.ol.dK());

            ba.Property<int?>(lc.ol.cx())
                .HasColumnType(lc.ol.dK());

            // IsConcurrencyToken makes EF Core put this column's original value in the WHERE
            // clause of each UPDATE and DELETE of the row. If another writer changed it in the
            // meantime, no row matches and SaveChanges throws DbUpdateConcurrencyException. The
            // column is a plain int with no generation configured, so the check only catches
            // conflicts if the code saving the row changes the value.
            ba.Property<int>(lc.ol.gd())
                .IsConcurrencyToken()
                .HasColumnType(lc.ol.dK());

            ba.Property<int?>(lc.ol.cy())
                .HasColumnType(lc.ol.dK());

            // FJ is capped at 2000 characters and, lacking IsRequired, maps to a nullable column.
            ba.Property<string>(lc.ol.FJ())
                .HasMaxLength(2000)
                .HasColumnType(lc.ol.dP());

            // Dr is a long here, stored through dK() like the int and bool columns, and carries a
            // unique index. R declares the property named by the same Dr() call as a required
            // string, also uniquely indexed.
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

            ba.HasIndex(lc.ol.Dr())
                .IsUnique();

            ba.HasIndex(lc.ol.GO());

            ba.HasIndex(lc.ol.Gq());

            ba.ToTable(lc.ol.GJ());
        }

        /// <summary>
        /// Declares a table with two required bounded strings, jk at 100 and Il at 500 characters.
        /// It also has an optional int Gl and an int Gm, both indexed, and an int JN that is left
        /// unindexed, as in t.
        /// </summary>
        internal void V(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
        {
            ba.Property<int>(lc.ol.dM())
                .ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());

            ba.Property<int?>(lc.ol.Gl())
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.jk())
                .IsRequired()
                .HasMaxLength(100)
                .HasColumnType(lc.ol.dP());

            ba.Property<int>(lc.ol.Gm())
                .HasColumnType(lc.ol.dK());

            ba.Property<int>(lc.ol.JN())
                .HasColumnType(lc.ol.dK());

            ba.Property<string>(lc.ol.Il())
                .IsRequired()
                .HasMaxLength(500)
                .HasColumnType(lc.ol.dP());

            ba.HasKey(lc.ol.dM());

            ba.HasIndex(lc.ol.Gl());

            ba.HasIndex(lc.ol.Gm());

            ba.ToTable(lc.ol.Gj());
        }
    }
}
