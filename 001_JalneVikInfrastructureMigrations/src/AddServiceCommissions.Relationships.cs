/*
 * Builds the foreign-key relationships and navigations of the Entity Framework Core model for the
 * AddServiceCommissions migration, one EntityTypeBuilder per method of the nested class A, with
 * every type, navigation and key name taken from lc.ol calls. Each method before aw takes a
 * dependent entity's builder and declares many-to-one links with HasOne, WithMany, HasForeignKey,
 * an optional delete behavior and an optional IsRequired, then marks the reference navigations it
 * named. Each method from aw to the end takes a builder and only marks collection navigations,
 * many of which match names that the earlier methods passed to WithMany.
 * EntityTypeBuilder.Navigation(name) needs that navigation to exist already, so each relationship
 * must be configured before the Navigation call that names it, both inside a method and across
 * methods.
 */
#pragma warning disable CA1814, CS8981, IDE0300, IDE0301 // prefer jagged arrays over multi-dimensional arrays; lowercase type name; collection simplification

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Sqlite.Migrations.Internal;
using Microsoft.EntityFrameworkCore.Storage.Json;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddServiceCommissions : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        private sealed partial class A
        {
            /// <summary>
            /// Two required links: deleting the db row deletes these rows through cx, while a dj
            /// row cannot be deleted as long as a row here holds its key in cu.
            /// </summary>
            internal void aG(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // HasForeignKey gets a one-element array, so the key is the single property cx.
                // IsRequired makes it non-nullable, which is what lets Cascade always find a
                // parent.
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.ez()).HasForeignKey([lc.ol.cx()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                // These calls come after the HasOne lines because Navigation only finds a
                // navigation that HasOne has already created, and it throws otherwise.
                ba.Navigation(lc.ol.IP());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Like aG, but the inverse collection on db is cR, and it adds an optional link to dc.
            /// </summary>
            internal void ag(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.cR()).HasForeignKey([lc.ol.cx()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                // Without OnDelete or IsRequired, the link is optional and takes EF Core's default
                // for optional links, ClientSetNull. EF clears cy on tracked rows when their dc
                // parent is deleted, but the database does not act.
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany().HasForeignKey([lc.ol.cy()]);
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.Navigation(lc.ol.IP());
                ba.Navigation(lc.ol.Ip());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// The null second argument means this dependent has no reference navigation. Only the
            /// principal's collection Jg exists, and ay marks it, so no Navigation call follows
            /// here.
            /// </summary>
            internal void aH(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.FW(), null).WithMany(lc.ol.Jg()).HasForeignKey([lc.ol.FV()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// The name cP is the inverse collection on both db and dj. Navigation names belong to
            /// their declaring type, so these are two separate collections.
            /// </summary>
            internal void ah(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // SetNull needs cx to be nullable here, which it is because IsRequired is absent.
                // The same property is a required Cascade key in aG and ag, so each dependent type
                // sets its own rule.
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany(lc.ol.cP()).HasForeignKey([lc.ol.cx()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany(lc.ol.cP()).HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.Navigation(lc.ol.IP());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// One required link to dc with no reference navigation. Deleting the dc row deletes
            /// these rows, and aZ marks the inverse iy.
            /// </summary>
            internal void aI(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dc(), null).WithMany(lc.ol.iy()).HasForeignKey([lc.ol.cy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Four links. dc cascades, dE restricts, dF is optional with the default delete
            /// behavior, and fv is optional but restricted, so an fv row stays undeletable while fM
            /// points at it.
            /// </summary>
            internal void ai(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // IQ is also the inverse collection name in aP and at, where it is declared on dG
                // and Fp, so each use is a separate navigation.
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany(lc.ol.IQ()).HasForeignKey([lc.ol.cy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.cr()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey([lc.ol.Dc()]);
                ba.HasOne(lc.ol.fv(), lc.ol.JQ()).WithMany().HasForeignKey([lc.ol.fM()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.Navigation(lc.ol.Ip());
                ba.Navigation(lc.ol.Iq());
                ba.Navigation(lc.ol.IR());
                ba.Navigation(lc.ol.JQ());
            }
            /// <summary>
            /// All three links cascade, including the one to dj through cu, which aG, ag, ah, au,
            /// aV and av restrict. Deleting a dj row therefore removes these rows while other
            /// tables block the delete.
            /// </summary>
            internal void aJ(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany(lc.ol.Ir()).HasForeignKey([lc.ol.cy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dD(), lc.ol.IS()).WithMany().HasForeignKey([lc.ol.DE()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.Ip());
                ba.Navigation(lc.ol.IS());
                ba.Navigation(lc.ol.Io());
            }
            internal void aj(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Fz(), null).WithMany(lc.ol.Jj()).HasForeignKey([lc.ol.FZ()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Two required Cascade links with no inverse collections, so deleting either the db or
            /// the dc parent deletes the row.
            /// </summary>
            internal void aK(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.db(), lc.ol.IP()).WithMany().HasForeignKey([lc.ol.cx()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dc(), lc.ol.Ip()).WithMany().HasForeignKey([lc.ol.cy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.IP());
                ba.Navigation(lc.ol.Ip());
            }
            internal void ak(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.il()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// fK is linked through fe with navigations on neither side and SetNull on delete. The
            /// ex link is optional but restricted, and ax marks its inverse collection ck.
            /// </summary>
            internal void aL(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.fK(), null).WithMany().HasForeignKey([lc.ol.fe()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.ex(), lc.ol.IL()).WithMany(lc.ol.ck()).HasForeignKey([lc.ol.eP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.Navigation(lc.ol.IL());
            }
            internal void al(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.Is()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey([lc.ol.Dc()]);
                ba.Navigation(lc.ol.Iq());
                ba.Navigation(lc.ol.IR());
            }
            /// <summary>
            /// Required Cascade link to fl with no reference navigation. BC marks the inverse
            /// collection Jn.
            /// </summary>
            internal void aM(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.fl(), null).WithMany(lc.ol.Jn()).HasForeignKey([lc.ol.fF()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            internal void am(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.IT()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// Three separate optional links reach fL through fy, fZ and fT. Each has its own
            /// navigation, JT, Jt and JR, which EF tells apart by exact case. Because all three
            /// restrict, an fL row cannot be deleted while any one of the keys points at it.
            /// </summary>
            internal void aN(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.fk(), lc.ol.IJ()).WithMany().HasForeignKey([lc.ol.fr()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.Jq()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.fL(), lc.ol.JT()).WithMany().HasForeignKey([lc.ol.fy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.fL(), lc.ol.Jt()).WithMany().HasForeignKey([lc.ol.fZ()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.fL(), lc.ol.JR()).WithMany().HasForeignKey([lc.ol.fT()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.Navigation(lc.ol.IJ());
                ba.Navigation(lc.ol.Iq());
                ba.Navigation(lc.ol.JR());
                ba.Navigation(lc.ol.JT());
                ba.Navigation(lc.ol.Jt());
            }
            /// <summary>
            /// The fv link is optional yet cascades. Deleting the fv row deletes these rows instead
            /// of clearing fM, unlike ai, aP and aU, where the fv link is restricted or left at the
            /// default.
            /// </summary>
            internal void an(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.cO()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.fv(), null).WithMany().HasForeignKey([lc.ol.fM()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
                ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// The di link restricts deletion and fills the inverse collection cp, while au and aV
            /// cascade their di links. BD marks all three collections.
            /// </summary>
            internal void aO(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.di(), lc.ol.It()).WithMany(lc.ol.cp()).HasForeignKey([lc.ol.Ds()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.It());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required Cascade link to dG through Dp, with the inverse collection iJ marked in Ba.
            /// </summary>
            internal void ao(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dG(), lc.ol.IU()).WithMany(lc.ol.iJ()).HasForeignKey([lc.ol.Dp()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.IU());
            }
            /// <summary>
            /// Same shape as ai, except that the required parent is dG, reached through Dp with the
            /// inverse IQ, and dE has no inverse collection.
            /// </summary>
            internal void aP(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany().HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dF(), lc.ol.IR()).WithMany().HasForeignKey([lc.ol.Dc()]);
                ba.HasOne(lc.ol.fv(), lc.ol.JQ()).WithMany().HasForeignKey([lc.ol.fM()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.dG(), lc.ol.IU()).WithMany(lc.ol.IQ()).HasForeignKey([lc.ol.Dp()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.Navigation(lc.ol.Iq());
                ba.Navigation(lc.ol.IR());
                ba.Navigation(lc.ol.JQ());
                ba.Navigation(lc.ol.IU());
            }
            /// <summary>
            /// Both links are optional with Restrict, so neither parent can be deleted while this
            /// row holds its key, though a null key is allowed.
            /// </summary>
            internal void ap(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.ex(), lc.ol.IL()).WithMany().HasForeignKey([lc.ol.eP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany().HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.Navigation(lc.ol.IL());
                ba.Navigation(lc.ol.Iq());
            }
            /// <summary>
            /// The same ex parent is SetNull here but Restrict in aL and ap. Deleting an ex row
            /// clears eP in this table and is refused while aL or ap rows still reference it.
            /// </summary>
            internal void aQ(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.ex(), null).WithMany().HasForeignKey([lc.ol.eP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// Five links without navigations on either side. Only the GI link through GO is
            /// required, and it restricts; the other four keys are nulled when their parent is
            /// deleted.
            /// </summary>
            internal void aq(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.GH(), null).WithMany().HasForeignKey([lc.ol.Gf()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.db(), null).WithMany().HasForeignKey([lc.ol.cx()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.dc(), null).WithMany().HasForeignKey([lc.ol.cy()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.GI(), null).WithMany().HasForeignKey([lc.ol.GO()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.HasOne(lc.ol.Gi(), null).WithMany().HasForeignKey([lc.ol.Gq()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            internal void aR(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Gg(), null).WithMany().HasForeignKey([lc.ol.Gl()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jN()).HasForeignKey([lc.ol.Gm()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            internal void ar(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jn()).HasForeignKey([lc.ol.Gm()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                // Unlike aq, GO is optional here and is cleared when the GI row is deleted.
                ba.HasOne(lc.ol.GI(), null).WithMany().HasForeignKey([lc.ol.GO()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            internal void aS(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // GP is optional with SetNull here, while aT makes its own GP a required Cascade
                // key to the same Gh parent.
                ba.HasOne(lc.ol.Gh(), null).WithMany().HasForeignKey([lc.ol.GP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jO()).HasForeignKey([lc.ol.Gm()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.Gi(), null).WithMany().HasForeignKey([lc.ol.Gq()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            internal void @as(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Gt(), null).WithMany(lc.ol.jR()).HasForeignKey([lc.ol.Gm()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// dE is a required Restrict parent with no navigations, while deleting the Gh parent
            /// deletes the row. BB marks Gh's inverse collection jr.
            /// </summary>
            internal void aT(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), null).WithMany().HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.HasOne(lc.ol.Gh(), null).WithMany(lc.ol.jr()).HasForeignKey([lc.ol.GP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// Required Cascade link to Fp. Bc marks its IQ collection, which is separate from the
            /// IQ collections on dc and dG.
            /// </summary>
            internal void at(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Fp(), null).WithMany(lc.ol.IQ()).HasForeignKey([lc.ol.FP()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
            }
            /// <summary>
            /// cQ is the inverse collection on both dE and dj. The dj link has no OnDelete or
            /// IsRequired, so it is optional and uses the default ClientSetNull.
            /// </summary>
            internal void aU(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dE(), lc.ol.Iq()).WithMany(lc.ol.cQ()).HasForeignKey([lc.ol.Db()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.fv(), null).WithMany().HasForeignKey([lc.ol.fM()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany(lc.ol.cQ()).HasForeignKey([lc.ol.cu()]);
                ba.Navigation(lc.ol.Iq());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// au and aV share this shape. di cascades with the inverses FA and dT, and dj
            /// restricts through the required cu.
            /// </summary>
            internal void au(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.di(), lc.ol.It()).WithMany(lc.ol.FA()).HasForeignKey([lc.ol.Ds()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.Navigation(lc.ol.It());
                ba.Navigation(lc.ol.Io());
            }
            internal void aV(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.di(), lc.ol.It()).WithMany(lc.ol.dT()).HasForeignKey([lc.ol.Ds()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade).IsRequired();
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.Navigation(lc.ol.It());
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// A single required Restrict link to dj with no inverse collection.
            /// </summary>
            internal void av(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.dj(), lc.ol.Io()).WithMany().HasForeignKey([lc.ol.cu()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
                ba.Navigation(lc.ol.Io());
            }
            /// <summary>
            /// Required Restrict link to Gi. aq and aS link the same parent through the same Gq key
            /// name as optional SetNull.
            /// </summary>
            internal void aW(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.HasOne(lc.ol.Gi(), null).WithMany().HasForeignKey([lc.ol.Gq()]).OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict).IsRequired();
            }
            /// <summary>
            /// From here on each method only marks navigations. Where a name matches a WithMany
            /// argument above, that relationship must already be configured, or Navigation throws.
            /// </summary>
            internal void aw(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.jb());
            }
            internal void aX(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.IW());
            }
            /// <summary>
            /// ck matches the inverse collection that aL gives ex.
            /// </summary>
            internal void ax(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.@is());
                ba.Navigation(lc.ol.ck());
            }
            /// <summary>
            /// ez, cR and cP match the collections that aG, ag and ah declare on db.
            /// </summary>
            internal void aY(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.ez());
                ba.Navigation(lc.ol.cR());
                ba.Navigation(lc.ol.cP());
            }
            /// <summary>
            /// Jg matches the inverse collection from aH.
            /// </summary>
            internal void ay(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.Jg());
            }
            /// <summary>
            /// iy, IQ and Ir match dc's collections from aI, ai and aJ.
            /// </summary>
            internal void aZ(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.iy());
                ba.Navigation(lc.ol.IQ());
                ba.Navigation(lc.ol.Ir());
            }
            /// <summary>
            /// Jj matches the inverse collection from aj.
            /// </summary>
            internal void az(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.Jj());
            }
            /// <summary>
            /// These seven names match the dE collections declared by al, ai, ak, an, aU, am and
            /// aN.
            /// </summary>
            internal void BA(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.Is());
                ba.Navigation(lc.ol.cr());
                ba.Navigation(lc.ol.il());
                ba.Navigation(lc.ol.cO());
                ba.Navigation(lc.ol.cQ());
                ba.Navigation(lc.ol.IT());
                ba.Navigation(lc.ol.Jq());
            }
            /// <summary>
            /// iJ and IQ match the dG collections from ao and aP.
            /// </summary>
            internal void Ba(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.iJ());
                ba.Navigation(lc.ol.IQ());
            }
            /// <summary>
            /// jr matches the Gh collection from aT.
            /// </summary>
            internal void BB(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.jr());
            }
            internal void Bb(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.jN());
                ba.Navigation(lc.ol.jn());
                ba.Navigation(lc.ol.jO());
                ba.Navigation(lc.ol.jR());
            }
            /// <summary>
            /// Jn matches the fl collection from aM.
            /// </summary>
            internal void BC(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.Jn());
            }
            /// <summary>
            /// IQ matches the Fp collection from at.
            /// </summary>
            internal void Bc(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.IQ());
            }
            /// <summary>
            /// cp, FA and dT match the di collections from aO, au and aV.
            /// </summary>
            internal void BD(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.cp());
                ba.Navigation(lc.ol.FA());
                ba.Navigation(lc.ol.dT());
            }
            /// <summary>
            /// cP and cQ match the collections that ah and aU declare on dj.
            /// </summary>
            internal void Bd(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Navigation(lc.ol.co());
                ba.Navigation(lc.ol.cP());
                ba.Navigation(lc.ol.cQ());
            }
        }
    }
}
