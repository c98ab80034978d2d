/*
 * Maps the clothing catalog entities onto tables for this EF Core migration. Each method of the
 * nested class A takes an untyped EntityTypeBuilder and configures one entity by property name.
 * For each property it sets the CLR type, the store column type and, where used, the required
 * flag, value generation, default or maximum length. It then sets the primary key, any indexes and
 * the table name. Every property name, column type, default and table name comes from a call on
 * lc.ol. The methods share no state, never call each other and only change the builder they are
 * given.
 */
#nullable disable

namespace JalneVik.Infrastructure.Migrations;

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;

/// <inheritdoc />
public partial class AddClothingCatalog : Migration
{
    private sealed partial class A
    {
        internal void O(EntityTypeBuilder aq)
        {
            // The property named by lc.ol.dM() is generated by the database on insert and becomes
            // the primary key further down. Every method in this class starts with this same pair
            // of steps. The `_ =` discards are harmless because each fluent call has already
            // applied its setting to the builder.
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.Dj()).HasColumnType(lc.ol.dP());
            _ = aq.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.Hz());
            _ = aq.Property<decimal>(lc.ol.ec()).HasColumnType(lc.ol.dS());
            // The bool flags receive the same column type value, lc.ol.dK(), as the int
            // properties, so both CLR types share one store type across the whole file.
            _ = aq.Property<bool>(lc.ol.IG()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            // Decimal properties get different column type values depending on the column
            // (lc.ol.dP(), lc.ol.dS() or lc.ol.Hz()). Changing one accessor's value affects every
            // column that uses it, not only this one.
            _ = aq.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dP());
            // Because the CLR type is decimal?, this column accepts nulls, while the plain decimal
            // columns above are NOT NULL.
            _ = aq.Property<decimal?>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
            // Es is the only string in this entity marked IsRequired. With nullable annotations
            // disabled, the other strings here map to nullable columns.
            _ = aq.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Ig()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.IH()).HasColumnType(lc.ol.dP());
            _ = aq.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
            
            _ = aq.HasKey(lc.ol.dM());
            
            // The indexes on eF and Db are non-unique, so any number of rows may share a value.
            _ = aq.HasIndex(lc.ol.eF());
            
            _ = aq.HasIndex(lc.ol.Db());
            
            _ = aq.ToTable(lc.ol.cn());
        }

        /// <summary>
        /// Configures another entity with a generated key, date and flag columns, and a required cv
        /// string.
        /// </summary>
        internal void o(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.dq()).HasColumnType(lc.ol.dK());
            _ = aq.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.dp()).HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP());
            _ = aq.Property<decimal>(lc.ol.Ih()).HasColumnType(lc.ol.dS());
            // DO is DateTime? and therefore optional, unlike Hl and Dn.
            _ = aq.Property<DateTime?>(lc.ol.DO()).HasColumnType(lc.ol.dP());
            _ = aq.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.Ff()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            _ = aq.Property<DateTime>(lc.ol.Dn()).HasColumnType(lc.ol.dP());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.Db());
            
            // This composite index orders its columns as Dn then DO, so it serves lookups that
            // filter on Dn first. Swapping the arguments would change which queries it can help.
            _ = aq.HasIndex(lc.ol.Dn(), lc.ol.DO());
            
            _ = aq.ToTable(lc.ol.cO());
        }

        /// <summary>
        /// Configures an entity whose required Dr string must be unique among rows.
        /// </summary>
        internal void P(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            _ = aq.Property<DateTime>(lc.ol.Dq()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Dr()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<decimal>(lc.ol.ds()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
            // II is the only nullable column in this entity.
            _ = aq.Property<DateTime?>(lc.ol.II()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.DI()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.Ds()).HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
            _ = aq.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.Dq());
            
            // The unique index rejects a second row with the same Dr. Since Dr is also required,
            // every row takes part in that check.
            _ = aq.HasIndex(lc.ol.Dr()).IsUnique();
            
            _ = aq.HasIndex(lc.ol.Ds());
            
            _ = aq.HasIndex(lc.ol.cu());
            
            _ = aq.ToTable(lc.ol.cp());
        }

        /// <summary>
        /// Configures a small entity with a required iI string and an index on the int Dp.
        /// </summary>
        internal void p(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            _ = aq.Property<string>(lc.ol.iI()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<bool>(lc.ol.ii()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.Dp());
            
            _ = aq.ToTable(lc.ol.EP());
        }

        /// <summary>
        /// Configures an entity whose ee string falls back to a database default value.
        /// </summary>
        internal void Q(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd()
                .HasColumnType(lc.ol.dK());
            // Together, ValueGeneratedOnAdd and HasDefaultValue(lc.ol.eJ()) let EF leave ee out of
            // an INSERT when the entity still holds the CLR default (null). The database then
            // fills in the configured default.
            _ = aq.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP())
                .HasDefaultValue(lc.ol.eJ());
            _ = aq.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            // Dc is int?, so its index on the line below also covers rows where Dc is null.
            _ = aq.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
            // lc.ol.HZ() is a separate accessor from lc.ol.Hz() used in O; the two names differ
            // only in case.
            _ = aq.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
            _ = aq.Property<decimal>(lc.ol.Ii()).HasColumnType(lc.ol.HZ());
            _ = aq.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
            _ = aq.Property<decimal>(lc.ol.gF()).HasColumnType(lc.ol.dS());
            // Es is optional here, whereas O marks the same name IsRequired. Required-ness is set
            // per entity, not per name.
            _ = aq.Property<string>(lc.ol.Es()).HasColumnType(lc.ol.dP());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.Db());
            
            _ = aq.HasIndex(lc.ol.Dc());
            
            _ = aq.HasIndex(lc.ol.Dp());
            
            _ = aq.ToTable(lc.ol.cS());
        }

        /// <summary>
        /// Configures an entity in which several names used elsewhere in this file have different
        /// nullability.
        /// </summary>
        internal void q(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.IJ()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
            _ = aq.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.Ij()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.IK()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Ik()).HasColumnType(lc.ol.dP());
            // Db is int? here but int in O, o, Q and T, so only in this entity may it be left
            // empty.
            _ = aq.Property<int?>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            // EZ and Ey are non-nullable decimals here, although O declares both as decimal?.
            _ = aq.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
            _ = aq.Property<int?>(lc.ol.Fe()).HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.eP());
            
            _ = aq.HasIndex(lc.ol.DU());
            
            _ = aq.HasIndex(lc.ol.Db());
            
            _ = aq.ToTable(lc.ol.cL());
        }

        /// <summary>
        /// Configures an entity with three required strings, of which DV must be unique.
        /// </summary>
        internal void R(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.IL()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.DV()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Il()).IsRequired().HasColumnType(lc.ol.dP());
            
            _ = aq.HasKey(lc.ol.dM());
            
            // A duplicate DV value is rejected. Because DV is required, every row holds a value
            // that takes part in this check.
            _ = aq.HasIndex(lc.ol.DV()).IsUnique();
            
            _ = aq.ToTable(lc.ol.cl());
        }

        /// <summary>
        /// Configures an entity with a length-limited required cv string and no index other than
        /// the primary key.
        /// </summary>
        internal void r(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            _ = aq.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            // HasMaxLength(100) records a 100-character limit on cv alongside its explicit column
            // type.
            _ = aq.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100)
                .HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.ToTable(lc.ol.fg());
        }

        /// <summary>
        /// Configures a wider entity that shares the Hl, DL, eF and cv layout of r and adds further
        /// int, bool and string columns.
        /// </summary>
        internal void S(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100)
                .HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.JB()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.fC()).HasColumnType(lc.ol.dP());
            // Jb has the same 100-character limit as cv but, lacking IsRequired, may be null.
            _ = aq.Property<string>(lc.ol.Jb()).HasMaxLength(100).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.JC()).HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.Fw()).HasColumnType(lc.ol.dP());
            _ = aq.Property<bool>(lc.ol.FX()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.ToTable(lc.ol.Fn());
        }

        /// <summary>
        /// Configures an entity with a pair of int columns whose combination must be unique.
        /// </summary>
        internal void s(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.FP()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            // The unique composite index allows each FP value to appear with many eP values, and
            // the reverse, but rejects a repeated (FP, eP) pair. For example, rows (1, 2) and (1,
            // 3) are accepted, but a second (1, 2) is not.
            _ = aq.HasIndex(lc.ol.FP(), lc.ol.eP()).IsUnique();
            
            _ = aq.ToTable(lc.ol.FO());
        }

        /// <summary>
        /// Configures an entity with three nullable int columns (eD, Dc, cu) and four single-column
        /// indexes.
        /// </summary>
        internal void T(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.IM()).HasColumnType(lc.ol.HZ());
            _ = aq.Property<decimal>(lc.ol.Im()).HasColumnType(lc.ol.HZ());
            _ = aq.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int?>(lc.ol.eD()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            _ = aq.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
            _ = aq.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
            _ = aq.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.em()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
            // cu is int? here but int in P, so rows in this entity may have no cu value.
            _ = aq.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            
            _ = aq.HasKey(lc.ol.dM());
            
            _ = aq.HasIndex(lc.ol.DG());
            
            _ = aq.HasIndex(lc.ol.Db());
            
            _ = aq.HasIndex(lc.ol.DX());
            
            _ = aq.HasIndex(lc.ol.cu());
            
            _ = aq.ToTable(lc.ol.cQ());
        }

        /// <summary>
        /// Configures an entity made mostly of optional strings, with one date, one int, one bool
        /// and one decimal.
        /// </summary>
        internal void t(EntityTypeBuilder aq)
        {
            _ = aq.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            _ = aq.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Ek()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.EL()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.El()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.EM()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.Em()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.EN()).HasColumnType(lc.ol.dP());
            _ = aq.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP());
            _ = aq.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK());
            _ = aq.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            // cv is the only required string in this entity; all the other strings accept null.
            _ = aq.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP());
            _ = aq.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP());
            _ = aq.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());
            
            _ = aq.HasKey(lc.ol.dM());
            
            // The index on cv is non-unique, so many rows may share the same cv value.
            _ = aq.HasIndex(lc.ol.cv());
            
            _ = aq.ToTable(lc.ol.cM());
        }
    }
}
