/*
 * Declares the database shape of seven entity types, one static method per type, each working only
 * on the EntityTypeBuilder it is given. Each method declares typed properties with their store
 * column types, sets a single-column key, adds single-column indexes and names the table. Keys and
 * indexes point back to properties by passing the same name expression used in the Property call.
 * Int, int? and bool properties share one column-type expression, string and DateTime share
 * another, and decimals use a third.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261110103851_FixCorruptedAuditTexts")]
    public partial class FixCorruptedAuditTexts : Migration
    {
        /// <summary>
        /// Describes an entity with a generated int key, one decimal, one required string, two
        /// DateTime values and nullable int references, and indexes five of those columns for
        /// lookups.
        /// </summary>
        private static void ConfigureEntity1(EntityTypeBuilder b)
        {
            // ValueGeneratedOnAdd lets the store assign the key when a row is inserted, so a new
            // entity with key 0 gets its value from the database on save.
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            // int? produces a nullable column, so rows may leave this value empty.
            b.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            // IsRequired makes the column non-nullable; string properties without it stay
            // nullable, because nullable reference types are disabled here.
            b.Property<string>(lc.ol.eQ()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
            // The bool is stored with the same column-type expression as the int properties.
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            // The key reuses the name of the generated property at the top of the method, so that
            // property becomes the primary key.
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.eP());
            b.HasIndex(lc.ol.eQ());
            b.HasIndex(lc.ol.DG());
            b.HasIndex(lc.ol.eF());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.eO());
        }

        /// <summary>
        /// Describes an entity with three ints, three flags and two bounded strings, indexed only
        /// on one int column.
        /// </summary>
        private static void ConfigureEntity2(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Gf()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Jx()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.JY()).HasColumnType(lc.ol.dK());
            // The required string is capped at 100 characters, so a 101-character value exceeds
            // the declared column size.
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            // This optional string allows up to 2000 characters, twenty times the limit on the
            // required one above.
            b.Property<string>(lc.ol.Jy()).HasMaxLength(2000).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.Gf());
            b.ToTable(lc.ol.Ge());
        }

        /// <summary>
        /// Describes a smaller entity with a timestamp, two flags, a required 100-character string
        /// and an int, with no index beyond the key.
        /// </summary>
        private static void ConfigureEntity3(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.Gc());
        }

        /// <summary>
        /// Describes an entity with mostly string columns, some bounded at 50 or 100 characters and
        /// some unbounded, plus a timestamp and a nullable int, indexed on five columns.
        /// </summary>
        private static void ConfigureEntity4(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.EF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.ie()).HasColumnType(lc.ol.dP());
            // A maximum length of 50 with no IsRequired gives an optional column of at most 50
            // characters.
            b.Property<string>(lc.ol.EG()).HasMaxLength(50).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.EH()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.iF()).HasMaxLength(50).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.@if()).HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.iG()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.ig()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.Ec()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.EF());
            b.HasIndex(lc.ol.EG());
            b.HasIndex(lc.ol.EH());
            b.HasIndex(lc.ol.EI());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.EE());
        }

        /// <summary>
        /// Describes an entity with a timestamp, an unbounded optional string, two flags and a
        /// required 100-character string, keyed only by its generated id.
        /// </summary>
        private static void ConfigureEntity5(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.ff());
        }

        /// <summary>
        /// Describes an entity that mixes required and nullable decimals, a required and a nullable
        /// DateTime, and a non-nullable int, indexed on the DateTime and the int.
        /// </summary>
        private static void ConfigureEntity6(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal?>(lc.ol.ht()).HasColumnType(lc.ol.dS());
            b.Property<DateTime?>(lc.ol.hU()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hu()).HasColumnType(lc.ol.dS());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hV()).HasColumnType(lc.ol.dS());
            // Declared as non-nullable int here, unlike the int? property passed the same name
            // expression in other methods.
            b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            b.Property<decimal?>(lc.ol.hv()).HasColumnType(lc.ol.dS());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.ct());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.co());
        }

        /// <summary>
        /// Describes an entity with many nullable int columns, a DateTime, a non-nullable int and
        /// three strings, and indexes six of those columns.
        /// </summary>
        private static void ConfigureEntity7(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            b.Property<int?>(lc.ol.dn()).HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.Ez()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.eA()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.dz()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.cu()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.Ec()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.dn());
            b.HasIndex(lc.ol.DG());
            b.HasIndex(lc.ol.Ez());
            b.HasIndex(lc.ol.cy());
            b.HasIndex(lc.ol.Dp());
            b.HasIndex(lc.ol.dz());
            // ToTable sets the table name this entity maps to.
            b.ToTable(lc.ol.dm());
        }
    }
}
