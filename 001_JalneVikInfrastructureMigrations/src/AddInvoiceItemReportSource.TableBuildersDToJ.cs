/*
 * Builds the Entity Framework Core model for the AddInvoiceItemReportSource migration, one entity
 * type per method of the nested class A. Each method receives an EntityTypeBuilder and works in
 * the same order: it declares properties with a CLR type and a column type, then a primary key,
 * then any indexes, and finally the table name. The key and the indexes refer to the properties by
 * name. Every property, column type and table name comes from a call on lc.ol. The methods share
 * no state and do not depend on each other.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;
#nullable disable
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261126000404_AddInvoiceItemReportSource")]
    public partial class AddInvoiceItemReportSource : Migration
    {
        [global::System.Serializable]
        private sealed partial class A
        {
            /// <summary>
            /// dM is the identity key, generated on insert. Nullable CLR types (the int? from ew
            /// and the DateTime? from hw) give nullable columns, and so does every string not
            /// marked IsRequired, because nullable reference types are disabled here. That leaves
            /// cv as the only mandatory string. It adds three separate single-column, non-unique
            /// indexes.
            /// </summary>
            internal void d(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.ew()).HasColumnType(lc.ol.dK()); ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.eF()); ba.HasIndex(lc.ol.cv()); ba.HasIndex(lc.ol.ew()); ba.ToTable(lc.ol.eU()); }
            /// <summary>
            /// Uses a composite key with no generated value, so callers must supply both eP and fF.
            /// The key's column order (eP first) already serves lookups that start with eP. Lookups
            /// by fF alone need the extra index on fF.
            /// </summary>
            internal void E(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK()); ba.HasKey(lc.ol.eP(), lc.ol.fF()); ba.HasIndex(lc.ol.fF()); ba.ToTable(lc.ol.fW()); }
            /// <summary>
            /// cv is required and capped at 100 characters, so longer values are rejected. The
            /// decimal Il takes the dP column type, not the dS type that other decimals in this
            /// class use. No index is declared beyond the primary key.
            /// </summary>
            internal void e(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.iw()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.gt()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.Il()).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.ToTable(lc.ol.FL()); }
            /// <summary>
            /// Of the many string columns, only cv is required, and the rest accept null. The
            /// decimal dr uses the dS column type. The nullable hw allows a missing timestamp.
            /// Besides the key, lookups are indexed on cv and cw.
            /// </summary>
            internal void F(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS()); ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cv()); ba.HasIndex(lc.ol.cw()); ba.ToTable(lc.ol.cK()); }
            /// <summary>
            /// IC is the only mandatory string. The decimal hX uses dS. It gets three non-unique
            /// indexes, on cx, DG and cu, and duplicate values in those columns are allowed.
            /// </summary>
            internal void f(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS()); ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP()); ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.IC()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cx()); ba.HasIndex(lc.ol.DG()); ba.HasIndex(lc.ol.cu()); ba.ToTable(lc.ol.ez()); }
            /// <summary>
            /// cy is declared as int?, so rows may leave it empty, yet it is still indexed along
            /// with cx, cz and cu. FJ is an optional string, and hX uses the dS decimal column
            /// type.
            /// </summary>
            internal void G(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS()); ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK()); ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP()); ba.Property<System.DateTime>(lc.ol.cz()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cx()); ba.HasIndex(lc.ol.cy()); ba.HasIndex(lc.ol.cz()); ba.HasIndex(lc.ol.cu()); ba.ToTable(lc.ol.cR()); }
            /// <summary>
            /// cv is required and limited to 50 characters, shorter than the 100 used elsewhere in
            /// this class. The doubles Jf and JG both map to the fd column type. FV carries the
            /// only secondary index.
            /// </summary>
            internal void g(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.FV()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(50).HasColumnType(lc.ol.dP()); ba.Property<double>(lc.ol.Jf()).HasColumnType(lc.ol.fd()); ba.Property<double>(lc.ol.JG()).HasColumnType(lc.ol.fd()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.FV()); ba.ToTable(lc.ol.FU()); }
            /// <summary>
            /// The smallest full entity here: a generated key, a timestamp, a flag and a required
            /// cv. It has non-unique indexes on eF and cv.
            /// </summary>
            internal void H(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.eF()); ba.HasIndex(lc.ol.cv()); ba.ToTable(lc.ol.en()); }
            /// <summary>
            /// fD and fE are nullable doubles on the fd column type, so either may be absent. cv is
            /// required with a 100-character limit. No secondary index is declared.
            /// </summary>
            internal void h(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<double?>(lc.ol.fD()).HasColumnType(lc.ol.fd()); ba.Property<double?>(lc.ol.fE()).HasColumnType(lc.ol.fd()); ba.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.ToTable(lc.ol.Ft()); }
            /// <summary>
            /// The largest entity. DH is required and carries the only unique index in this class,
            /// so inserting a second row with an existing DH value fails in the database. hY alone
            /// uses the hg column type. cx, Fk and Dr are nullable ints. The other indexes (cx, DG,
            /// DI, cu) are non-unique.
            /// </summary>
            internal void I(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.cx()).HasColumnType(lc.ol.dK()); ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP()); ba.Property<System.DateTime?>(lc.ol.ej()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.eK()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dS()); ba.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.hg()); ba.Property<int>(lc.ol.dp()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.FH()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.Fh()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.FK()).HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.Fk()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.DH()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.hy()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.dy()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.Dr()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.hZ()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.DI()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dS()); ba.Property<string>(lc.ol.Fi()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS()); ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cx()); ba.HasIndex(lc.ol.DG()); ba.HasIndex(lc.ol.DH()).IsUnique(); ba.HasIndex(lc.ol.DI()); ba.HasIndex(lc.ol.cu()); ba.ToTable(lc.ol.cP()); }
            /// <summary>
            /// Here cy is a non-nullable int and is indexed, unlike the int? cy in G. iY may be
            /// null. Ij is required with a 100-character limit. Both decimals use dP.
            /// </summary>
            internal void i(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.iY()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.Ij()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.gt()).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cy()); ba.ToTable(lc.ol.FM()); }
            /// <summary>
            /// ee is required and also marked ValueGeneratedOnAdd with the default eJ. When an
            /// inserted entity leaves ee at its CLR default (null), EF Core omits it and the
            /// database fills in the default. That keeps the required constraint from rejecting
            /// such rows. Ib uses the HZ column type. It has five non-unique indexes, three of them
            /// on nullable ints.
            /// </summary>
            internal void J(EntityTypeBuilder ba) { ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ()); ba.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.dZ()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK()); ba.Property<bool>(lc.ol.ge()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.fc()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.fb()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.fa()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.dR()).HasColumnType(lc.ol.dP()); ba.Property<int>(lc.ol.Ia()).HasColumnType(lc.ol.dK()); ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK()); ba.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ()); ba.Property<int?>(lc.ol.gP()).HasColumnType(lc.ol.dK()); ba.Property<int?>(lc.ol.gp()).HasColumnType(lc.ol.dK()); ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS()); ba.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP()); ba.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS()); ba.Property<int>(lc.ol.dk()).HasColumnType(lc.ol.dK()); ba.Property<string>(lc.ol.fm()).HasColumnType(lc.ol.dP()); ba.Property<string>(lc.ol.fN()).HasColumnType(lc.ol.dP()); ba.HasKey(lc.ol.dM()); ba.HasIndex(lc.ol.cy()); ba.HasIndex(lc.ol.Db()); ba.HasIndex(lc.ol.Dc()); ba.HasIndex(lc.ol.fM()); ba.HasIndex(lc.ol.gP()); ba.ToTable(lc.ol.cr()); }
        }
    }
}
