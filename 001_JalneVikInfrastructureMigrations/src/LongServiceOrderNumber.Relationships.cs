/*
 * Builds part of an Entity Framework Core model for the LongServiceOrderNumber migration, which
 * the DbContext attribute ties to JalneVikDbContext. Each method of the nested class A takes the
 * EntityTypeBuilder of one entity type and changes only that builder. No state is shared between
 * methods, so the order in which they are called does not change the result. The first four
 * methods declare scalar properties, the primary key, indexes and table names. The rest declare
 * foreign-key relationships and their delete behavior. Entity types, properties, navigations and
 * tables are all named by strings returned from lc.ol, so the compiler cannot catch a name that
 * does not match the rest of the model.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261108131021_LongServiceOrderNumber")]
    public partial class LongServiceOrderNumber : Migration {
        [Serializable]
        private sealed partial class A {
            /// <summary>
            /// Declares five scalar properties, a key and a table. dM is an int generated by the
            /// store on insert and is the only column of the primary key. cu gets a non-unique
            /// index, so many rows may share a cu value. The table name comes from lc.ol.cq().
            /// </summary>
            internal void ac(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                // int and DateTime are non-nullable CLR types, so EF Core already treats them as
                // required. Only string columns need an explicit IsRequired: IN is required and FJ
                // may be null. The value from lc.ol.dP() is used as the column type for both
                // string and DateTime columns here.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.IN()).IsRequired(true), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.FJ()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(lc.ol.In()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.cu()), lc.ol.dK()); ba.HasKey(new[] { lc.ol.dM() }); ba.HasIndex(new[] { lc.ol.cu() }); Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cq());
            }
            /// <summary>
            /// Defines eleven properties on a store-generated int key dM. IO is declared as
            /// DateTime?, so it may be null. eM, HM, HL and FF are required strings, while Hm and
            /// cw may be null. Both bool columns use the same column-type value as the int key.
            /// </summary>
            internal void aD(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                // The unique index on eM makes it a second identifying value beside dM. Inserting
                // a second row whose eM equals an existing one is rejected by the database, while
                // rows may freely repeat Hm or cw values.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(lc.ol.Hl()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.eM()).IsRequired(true), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(lc.ol.DL()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(lc.ol.Hk()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.Hm()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(lc.ol.IO()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.HM()).IsRequired(true), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.HL()).IsRequired(true), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.cw()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.FF()).IsRequired(true), lc.ol.dP()); ba.HasKey(new[] { lc.ol.dM() }); ba.HasIndex(new[] { lc.ol.eM() }).IsUnique(); Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.cm());
            }
            /// <summary>
            /// Declares nine properties on a store-generated key dM. Jz is a decimal column whose
            /// type comes from lc.ol.dS(). cv is a required string of at most 100 characters and cw
            /// an optional string of at most 30. cu is an int?, so a row need not have a value for
            /// it, and unlike in ac it has no index.
            /// </summary>
            internal void ad(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                // Length limits are per column: a 101-character cv or a 31-character cw exceeds
                // the configured maximum, while a 30-character cw fits exactly.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.JZ()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(lc.ol.Jz()), lc.ol.dS()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(lc.ol.Hl()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(lc.ol.DL()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(lc.ol.eF()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.cw()).HasMaxLength(30), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(lc.ol.cu()), lc.ol.dK()); ba.HasKey(new[] { lc.ol.dM() }); Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.GE());
            }
            /// <summary>
            /// Declares a store-generated key dM, a decimal hX, a DateTime DG and two optional
            /// strings: jl of at most 500 characters and Ec of at most 100. cu is optional as an
            /// int?. Gq is a non-nullable int with a non-unique index. The table name comes from
            /// lc.ol.gb().
            /// </summary>
            internal void aE(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(lc.ol.hX()), lc.ol.dS()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(lc.ol.DG()), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.jl()).HasMaxLength(500), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(lc.ol.cu()), lc.ol.dK()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(lc.ol.Ec()).HasMaxLength(100), lc.ol.dP()); Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(lc.ol.Gq()), lc.ol.dK()); ba.HasKey(new[] { lc.ol.dM() }); ba.HasIndex(new[] { lc.ol.Gq() }); Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, lc.ol.gb());
            }
            /// <summary>
            /// Two optional reference relationships, one to es through eP and one to dj through cu.
            /// Neither principal has an inverse collection. SetNull keeps a dependent row when its
            /// principal is deleted and clears its key instead, which only works if eP and cu can
            /// hold null.
            /// </summary>
            internal void ae(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.es(), lc.ol.IL()).WithMany().HasForeignKey(lc.ol.eP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.Navigation(lc.ol.IL()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required relationship to GH through Gf with no navigation on this side and a
            /// collection jb on GH. Cascade means deleting a GH row also deletes every row here
            /// that references it.
            /// </summary>
            internal void aF(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.GH(), null).WithMany(lc.ol.jb()).HasForeignKey(lc.ol.Gf()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required relationship to dj through cu, exposed as Io here and as collection co on
            /// dj. With Restrict, deleting a dj row that rows here still reference fails instead of
            /// removing or clearing them.
            /// </summary>
            internal void af(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany(lc.ol.co()).HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Five relationships in one type. The dB link through dn cascades and fills dB's
            /// collection IW. The dG and dV links are Restrict. The dC and dc links set no delete
            /// behavior, so EF Core's convention decides it from whether Ez and cy are nullable.
            /// </summary>
            internal void aG(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dB(), lc.ol.Iv()).WithMany(lc.ol.IW()).HasForeignKey(lc.ol.dn()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade); ba.HasOne(lc.ol.dC(), lc.ol.iM()).WithMany().HasForeignKey(lc.ol.Ez()); ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany().HasForeignKey(lc.ol.cy()); ba.HasOne(lc.ol.dG(), lc.ol.IU()).WithMany().HasForeignKey(lc.ol.Dp()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.dV(), lc.ol.id()).WithMany().HasForeignKey(lc.ol.dz()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.Iv()); ba.Navigation(lc.ol.iM()); ba.Navigation(lc.ol.Ip()); ba.Navigation(lc.ol.IU()); ba.Navigation(lc.ol.id());
            }
            internal void ag(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.ex(), lc.ol.iS()).WithMany(lc.ol.@is()).HasForeignKey(lc.ol.ew()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.iS());
            }
            /// <summary>
            /// Two required cascading relationships with no navigations on either end: to ex
            /// through eP and to fl through fF. Deleting a row of either principal type deletes
            /// every row here that points at it.
            /// </summary>
            internal void aH(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.ex(), null).WithMany().HasForeignKey(lc.ol.eP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.fl(), null).WithMany().HasForeignKey(lc.ol.fF()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required relationships to db and dj, both with reference navigations. Example:
            /// deleting a db row removes its rows here through cascade, while deleting a dj row
            /// that is still referenced through cu fails under Restrict.
            /// </summary>
            internal void ah(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.ez()).HasForeignKey(lc.ol.cx()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.Navigation(lc.ol.IP()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Same db and dj links as ah, except db's inverse collection is cR. It adds an
            /// optional link to dc through cy whose delete behavior is left to EF Core's
            /// convention.
            /// </summary>
            internal void aI(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.cR()).HasForeignKey(lc.ol.cx()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany().HasForeignKey(lc.ol.cy()); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.Navigation(lc.ol.IP()); ba.Navigation(lc.ol.Ip()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required cascading relationship to FW through FV, with collection Jg on FW and no
            /// navigation here.
            /// </summary>
            internal void ai(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.FW(), null).WithMany(lc.ol.Jg()).HasForeignKey(lc.ol.FV()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// db through cx is optional and SetNull, so removing a db row keeps these rows and
            /// clears cx. dj through cu is required and Restrict, so removing a referenced dj row
            /// fails.
            /// </summary>
            internal void aJ(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.cP()).HasForeignKey(lc.ol.cx()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany(lc.ol.cP()).HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.Navigation(lc.ol.IP()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required cascading relationship to dc through cy, listed in dc's collection iy.
            /// </summary>
            internal void aj(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dc(), null).WithMany(lc.ol.iy()).HasForeignKey(lc.ol.cy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Four relationships. Deleting the dc principal cascades to these rows, while deleting
            /// a still-referenced dE row fails. The link to dF through Dc takes the conventional
            /// delete behavior. The optional fv link through fM is Restrict.
            /// </summary>
            internal void aK(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany(lc.ol.IQ()).HasForeignKey(lc.ol.cy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.cr()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey(lc.ol.Dc()); ba.HasOne(lc.ol.fv(), lc.ol.JQ()).WithMany().HasForeignKey(lc.ol.fM()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.Ip()); ba.Navigation(lc.ol.Iq()); ba.Navigation(lc.ol.IR()); ba.Navigation(lc.ol.JQ());
            }
            /// <summary>
            /// All three relationships are required and cascade. A row here is therefore deleted
            /// when its dc row, its dD row or its dj row is deleted, whichever comes first.
            /// </summary>
            internal void ak(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany(lc.ol.Ir()).HasForeignKey(lc.ol.cy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dD(), lc.ol.IS()).WithMany().HasForeignKey(lc.ol.DE()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.Ip()); ba.Navigation(lc.ol.IS()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required cascading relationship to Fz through FZ, with collection Jj on Fz.
            /// </summary>
            internal void aL(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.Fz(), null).WithMany(lc.ol.Jj()).HasForeignKey(lc.ol.FZ()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required cascading links to db and dc with reference navigations but no inverse
            /// collections. A row here lives only as long as both of its principals.
            /// </summary>
            internal void al(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany().HasForeignKey(lc.ol.cx()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany().HasForeignKey(lc.ol.cy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.IP()); ba.Navigation(lc.ol.Ip());
            }
            /// <summary>
            /// Required cascading relationship to dE through Db, with navigation Iq here and
            /// collection il on dE.
            /// </summary>
            internal void aM(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.il()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// The fK link through fe has no navigations and is SetNull, so deleting fK rows only
            /// clears fe. The ex link through eP is Restrict, with navigation IL and collection ck
            /// on ex.
            /// </summary>
            internal void am(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.fK(), null).WithMany().HasForeignKey(lc.ol.fe()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.ex(), lc.ol.IL()).WithMany(lc.ol.ck()).HasForeignKey(lc.ol.eP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.IL());
            }
            /// <summary>
            /// Required cascading link to dE with collection Is, plus an optional dF link through
            /// Dc that uses the conventional delete behavior.
            /// </summary>
            internal void aN(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.Is()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey(lc.ol.Dc()); ba.Navigation(lc.ol.Iq()); ba.Navigation(lc.ol.IR());
            }
            /// <summary>
            /// Required cascading relationship to fl through fF, listed in fl's collection Jn.
            /// </summary>
            internal void an(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.fl(), null).WithMany(lc.ol.Jn()).HasForeignKey(lc.ol.fF()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required cascading relationship to dE through Db, listed in dE's collection IT.
            /// </summary>
            internal void aO(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.IT()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// Three links point at the same principal type fL through different keys (fy, fZ, fT)
            /// and different navigations (JT, Jt, JR), which keeps them three separate
            /// relationships. All three are Restrict, so an fL row referenced through any of them
            /// cannot be deleted. Navigation calls work by name, so their order does not matter.
            /// </summary>
            internal void ao(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.fk(), lc.ol.IJ()).WithMany().HasForeignKey(lc.ol.fr()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.Jq()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.fL(), lc.ol.JT()).WithMany().HasForeignKey(lc.ol.fy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.fL(), lc.ol.Jt()).WithMany().HasForeignKey(lc.ol.fZ()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.fL(), lc.ol.JR()).WithMany().HasForeignKey(lc.ol.fT()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.IJ()); ba.Navigation(lc.ol.Iq()); ba.Navigation(lc.ol.JR()); ba.Navigation(lc.ol.JT()); ba.Navigation(lc.ol.Jt());
            }
            /// <summary>
            /// The dE link is required and cascades. The fv link through fM is optional but also
            /// cascades, so deleting an fv row deletes the rows that reference it, while rows with
            /// a null fM are untouched.
            /// </summary>
            internal void aP(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.cO()).HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.fv(), null).WithMany().HasForeignKey(lc.ol.fM()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade); ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// Required Restrict link to di through Ds, with di's collection cp. Required cascading
            /// link to dj through cu: deleting dj removes these rows, but deleting a referenced di
            /// row fails.
            /// </summary>
            internal void ap(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.di(), lc.ol.It()).WithMany(lc.ol.cp()).HasForeignKey(lc.ol.Ds()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey(lc.ol.cu()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.It()); ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required cascading relationship to dG through Dp, listed in dG's collection iJ.
            /// </summary>
            internal void aQ(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dG(), lc.ol.IU()).WithMany(lc.ol.iJ()).HasForeignKey(lc.ol.Dp()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.IU());
            }
            /// <summary>
            /// Four links: dE and dG are required and cascade, dG's collection here being IQ. The
            /// dF link uses the conventional delete behavior. The optional fv link is Restrict, so
            /// a referenced fv row cannot be deleted.
            /// </summary>
            internal void aq(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany().HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey(lc.ol.Dc()); ba.HasOne(lc.ol.fv(), lc.ol.JQ()).WithMany().HasForeignKey(lc.ol.fM()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.dG(), lc.ol.IU()).WithMany(lc.ol.IQ()).HasForeignKey(lc.ol.Dp()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.Navigation(lc.ol.Iq()); ba.Navigation(lc.ol.IR()); ba.Navigation(lc.ol.JQ()); ba.Navigation(lc.ol.IU());
            }
            /// <summary>
            /// Two optional Restrict links, to ex through eP and to dE through Db, with reference
            /// navigations and no inverse collections.
            /// </summary>
            internal void aR(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.ex(), lc.ol.IL()).WithMany().HasForeignKey(lc.ol.eP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany().HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict); ba.Navigation(lc.ol.IL()); ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// Optional link to ex through eP with no navigations. Deleting the ex row keeps these
            /// rows and sets eP to null.
            /// </summary>
            internal void ar(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.ex(), null).WithMany().HasForeignKey(lc.ol.eP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// Required cascading relationship to Gh through GP, listed in Gh's collection Jy.
            /// </summary>
            internal void aS(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.Gh(), null).WithMany(lc.ol.Jy()).HasForeignKey(lc.ol.GP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            internal void @as(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), null).WithMany().HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.HasOne(lc.ol.gj(), null).WithMany(lc.ol.jv()).HasForeignKey(lc.ol.gI()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Five links with no navigation on this side. GH, db, dc and Gi are SetNull, so
            /// deleting any of them only clears Gf, cx, cy or Gq. The GI link through GO is
            /// required and Restrict, so deleting a referenced GI row fails.
            /// </summary>
            internal void aT(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.GH(), null).WithMany().HasForeignKey(lc.ol.Gf()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.db(), null).WithMany().HasForeignKey(lc.ol.cx()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.dc(), null).WithMany().HasForeignKey(lc.ol.cy()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.GI(), null).WithMany().HasForeignKey(lc.ol.GO()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired(); ba.HasOne(lc.ol.Gi(), null).WithMany().HasForeignKey(lc.ol.Gq()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// The Gg link through Gl is SetNull. The Gt link through Gm is required and cascades,
            /// and fills Gt's collection jN.
            /// </summary>
            internal void at(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.Gg(), null).WithMany().HasForeignKey(lc.ol.Gl()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jN()).HasForeignKey(lc.ol.Gm()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required cascading link to Gt through Gm with collection jn. Here the GI link
            /// through GO is optional and SetNull, unlike the required Restrict link that aT
            /// declares for its own entity type.
            /// </summary>
            internal void aU(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jn()).HasForeignKey(lc.ol.Gm()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.GI(), null).WithMany().HasForeignKey(lc.ol.GO()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// Only the Gt link is required and cascades, filling collection jO. The dE, Gh and Gi
            /// links are SetNull, so deleting one of those principals keeps the row and clears Db,
            /// GP or Gq.
            /// </summary>
            internal void au(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba) {
                ba.HasOne(lc.ol.dE(), null).WithMany().HasForeignKey(lc.ol.Db()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.Gh(), null).WithMany().HasForeignKey(lc.ol.GP()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull); ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jO()).HasForeignKey(lc.ol.Gm()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired(); ba.HasOne(lc.ol.Gi(), null).WithMany().HasForeignKey(lc.ol.Gq()).OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
        }
    }
}
