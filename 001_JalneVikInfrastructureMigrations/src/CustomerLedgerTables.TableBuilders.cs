/*
 * Describes the shape of a group of database tables to Entity Framework Core, one method per
 * entity type in the nested class A. Each method takes an EntityTypeBuilder and works in the same
 * order. It declares each property with its CLR type and a column type, marks which ones are
 * required or length-limited, sets the primary key, adds indexes and maps the entity to a table
 * name. The methods share no state and do not depend on each other, so they can run in any order.
 * Property, column-type and table names are passed as call results rather than literals, and the
 * same names recur across tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    public partial class CustomerLedgerTables : Migration
    {
        private sealed partial class A
        {
            internal void iym(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // ValueGeneratedOnAdd tells EF Core that the database supplies this key on insert.
                // A new row is saved with the key left at its default of 0, and the generated
                // value is read back afterward.
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                // int? makes this column nullable. Because of #nullable disable, the string
                // properties are also nullable unless IsRequired(true) is set, as on the next
                // line.
                ba.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                // This string is required, but it has no HasMaxLength, so no length limit is
                // recorded for it, unlike the 100-character strings in other methods.
                ba.Property<string>(lc.ol.eQ()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                // The key is a single column. The HasIndex calls that follow create non-unique
                // indexes, because none of them calls IsUnique.
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.eP());
                ba.HasIndex(lc.ol.eQ());
                ba.HasIndex(lc.ol.DG());
                ba.HasIndex(lc.ol.eF());
                ba.HasIndex(lc.ol.cu());
                // ToTable is called through its static extension class rather than as an extension
                // method. The effect is the same: it sets the table this entity maps to.
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.eO());
            }
            /// <summary>
            /// Configures an entity holding four ints, three bools and two length-limited strings.
            /// Besides the key, only one int column is indexed.
            /// </summary>
            internal void a(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Gf()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Jx()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.JY()).HasColumnType(lc.ol.dK());
                // IsRequired together with HasMaxLength(100) disallows null and records a
                // 100-character limit in the model. A 101-character value exceeds that limit;
                // whether the database rejects it depends on the provider and column type.
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                // This string is optional and has a larger, 2000-character limit.
                ba.Property<string>(lc.ol.Jy()).HasMaxLength(2000).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.Gf());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.Ge());
            }
            /// <summary>
            /// Has the same key, two bools, required 100-character string and int as the previous
            /// method, plus one DateTime and no extra indexes.
            /// </summary>
            internal void B(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.Gc());
            }
            /// <summary>
            /// Configures seven optional strings, three of which carry 50- or 100-character limits.
            /// It also has two required 100-character strings, an int, a DateTime and an optional
            /// int, with five indexes.
            /// </summary>
            internal void b(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.EF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.ie()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EG()).HasMaxLength(50).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EH()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.iF()).HasMaxLength(50).HasColumnType(lc.ol.dP());
                // @if is the C# escape for an identifier spelled like the keyword if; the call
                // itself is an ordinary method call.
                ba.Property<string>(lc.ol.@if()).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.iG()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.ig()).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Ec()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.EF());
                ba.HasIndex(lc.ol.EG());
                ba.HasIndex(lc.ol.EH());
                ba.HasIndex(lc.ol.EI());
                ba.HasIndex(lc.ol.cu());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.EE());
            }
            /// <summary>
            /// Configures a key, a DateTime, an optional string, two bools and a required
            /// 100-character string, with no indexes beyond the primary key.
            /// </summary>
            internal void C(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.ff());
            }
            /// <summary>
            /// Configures four decimal columns, two of them nullable, along with a non-nullable
            /// DateTime, a nullable DateTime, an optional string and a non-nullable int.
            /// </summary>
            internal void c(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                // decimal? and DateTime? map to nullable columns. The plain decimal and DateTime
                // properties are non-nullable because value types cannot hold null.
                ba.Property<decimal?>(lc.ol.ht()).HasColumnType(lc.ol.dS());
                ba.Property<global::System.DateTime?>(lc.ol.hU()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.hu()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.hV()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.Property<decimal?>(lc.ol.hv()).HasColumnType(lc.ol.dS());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.ct());
                ba.HasIndex(lc.ol.cu());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.co());
            }
            /// <summary>
            /// Configures the entity with the most indexes in this class: six of them, on a
            /// DateTime and five optional int columns.
            /// </summary>
            internal void D(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.dn()).HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.Ez()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.eA()).HasColumnType(lc.ol.dK());
                ba.Property<decimal?>(lc.ol.gt()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.dz()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cu()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.Ec()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.dn());
                ba.HasIndex(lc.ol.DG());
                ba.HasIndex(lc.ol.Ez());
                ba.HasIndex(lc.ol.cy());
                ba.HasIndex(lc.ol.Dp());
                ba.HasIndex(lc.ol.dz());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.dm());
            }
            /// <summary>
            /// Configures a required string with no length limit that is also indexed, along with a
            /// nullable int and a nullable DateTime. Three columns are indexed in all.
            /// </summary>
            internal void d(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.ew()).HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.eF());
                ba.HasIndex(lc.ol.cv());
                ba.HasIndex(lc.ol.ew());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.eU());
            }
            /// <summary>
            /// Configures a two-column entity whose key is the pair of ints, with no generated
            /// values, so both must be set before saving. For example, rows (1, 2) and (1, 3) can
            /// coexist, but a second (1, 2) violates the key.
            /// </summary>
            internal void E(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.eP(), lc.ol.fF());
                // Lookups led by the first key column can use the key's index. This extra index
                // covers lookups on the second column alone.
                ba.HasIndex(lc.ol.fF());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.fW());
            }
            internal void e(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.iw()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.gt()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Il()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.FL());
            }
            /// <summary>
            /// Configures the entity with the most properties in this class. It has nine optional
            /// strings, one required string, a DateTime, a nullable DateTime, an int, a bool and a
            /// decimal, and is indexed on two string columns.
            /// </summary>
            internal void F(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());
                ba.Property<global::System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.cv());
                ba.HasIndex(lc.ol.cw());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cK());
            }
            /// <summary>
            /// Configures two decimals, three non-nullable ints, an optional int, a DateTime, a
            /// bool, an optional 32-character string and a required string with no length limit. It
            /// is indexed on two int columns and the DateTime.
            /// </summary>
            internal void f(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                // The 32-character limit is the tightest in this class.
                ba.Property<string>(lc.ol.gw()).HasMaxLength(32).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.ds()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.IC()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.cx());
                ba.HasIndex(lc.ol.DG());
                ba.HasIndex(lc.ol.cu());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.ez());
            }
            /// <summary>
            /// Configures two bools, a decimal, three ints, an optional int, a string and a
            /// DateTime, with indexes on four columns.
            /// </summary>
            internal void G(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<global::System.DateTime>(lc.ol.cz()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.cx());
                ba.HasIndex(lc.ol.cy());
                ba.HasIndex(lc.ol.cz());
                ba.HasIndex(lc.ol.cu());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cR());
            }
            /// <summary>
            /// Configures a required 50-character string, an indexed int, a bool, a DateTime and
            /// two double properties.
            /// </summary>
            internal void g(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<global::System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.FV()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(50).HasColumnType(lc.ol.dP());
                // These two double columns are the only ones in this class, and the only columns
                // given this column-type argument.
                ba.Property<double>(lc.ol.Jf()).HasColumnType(lc.ol.fd());
                ba.Property<double>(lc.ol.JG()).HasColumnType(lc.ol.fd());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.FV());
                RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.FU());
            }
        }
    }
}
