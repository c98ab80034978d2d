/*
 * Describes the entity model this migration targets, which EF Core reads through
 * Migration.TargetModel. BuildTargetModel first sets one model-level annotation. It then makes 125
 * Entity calls, each pairing a name from a method on lc.ol with a BuildEntityN callback that
 * configures the entity type for that name. The first 64 calls use 64 different lc.ol methods, and
 * every call after them reuses a method already called above. Each callback runs against whatever
 * the earlier callbacks built, so the order of the calls matters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class SupplierLedger : Migration
    {
        /// <summary>
        /// Overrides the Migration hook that EF Core calls with a ModelBuilder it supplies. The
        /// method only adds to that builder and returns nothing, so everything it sets up must
        /// happen inside the calls below.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The cast to object selects the HasAnnotation(string, object) overload. Both the key
            // and the value come from lc.ol, and the annotation is set before any entity is
            // registered.
            modelBuilder.HasAnnotation(lc.ol.dA(), (object)lc.ol.da());

            // Entity(string, Action<EntityTypeBuilder>) finds or creates the entity type with this
            // name and runs BuildEntity1 on its builder before returning. The callback's effects
            // are therefore already in the model when the next line runs.
            modelBuilder.Entity(lc.ol.eS(), BuildEntity1);

            modelBuilder.Entity(lc.ol.Gg(), BuildEntity2);

            modelBuilder.Entity(lc.ol.GH(), BuildEntity3);

            modelBuilder.Entity(lc.ol.EJ(), BuildEntity4);

            modelBuilder.Entity(lc.ol.fK(), BuildEntity5);

            modelBuilder.Entity(lc.ol.dB(), BuildEntity6);

            modelBuilder.Entity(lc.ol.@do(), BuildEntity7);

            modelBuilder.Entity(lc.ol.ex(), BuildEntity8);

            modelBuilder.Entity(lc.ol.fY(), BuildEntity9);

            modelBuilder.Entity(lc.ol.Fl(), BuildEntity10);

            modelBuilder.Entity(lc.ol.db(), BuildEntity11);

            modelBuilder.Entity(lc.ol.Fd(), BuildEntity12);

            modelBuilder.Entity(lc.ol.dC(), BuildEntity13);

            modelBuilder.Entity(lc.ol.Fv(), BuildEntity14);

            modelBuilder.Entity(lc.ol.es(), BuildEntity15);

            modelBuilder.Entity(lc.ol.FW(), BuildEntity16);

            modelBuilder.Entity(lc.ol.dc(), BuildEntity17);

            modelBuilder.Entity(lc.ol.FN(), BuildEntity18);

            modelBuilder.Entity(lc.ol.dD(), BuildEntity19);

            modelBuilder.Entity(lc.ol.dd(), BuildEntity20);

            modelBuilder.Entity(lc.ol.Fz(), BuildEntity21);

            modelBuilder.Entity(lc.ol.fA(), BuildEntity22);

            modelBuilder.Entity(lc.ol.HD(), BuildEntity23);

            modelBuilder.Entity(lc.ol.dx(), BuildEntity24);

            modelBuilder.Entity(lc.ol.dY(), BuildEntity25);

            modelBuilder.Entity(lc.ol.Ex(), BuildEntity26);

            modelBuilder.Entity(lc.ol.FT(), BuildEntity27);

            modelBuilder.Entity(lc.ol.Hd(), BuildEntity28);

            modelBuilder.Entity(lc.ol.eL(), BuildEntity29);

            modelBuilder.Entity(lc.ol.dE(), BuildEntity30);

            modelBuilder.Entity(lc.ol.de(), BuildEntity31);

            modelBuilder.Entity(lc.ol.fk(), BuildEntity32);

            modelBuilder.Entity(lc.ol.fL(), BuildEntity33);

            modelBuilder.Entity(lc.ol.dF(), BuildEntity34);

            modelBuilder.Entity(lc.ol.fv(), BuildEntity35);

            modelBuilder.Entity(lc.ol.df(), BuildEntity36);

            modelBuilder.Entity(lc.ol.dG(), BuildEntity37);

            modelBuilder.Entity(lc.ol.EQ(), BuildEntity38);

            modelBuilder.Entity(lc.ol.dg(), BuildEntity39);

            modelBuilder.Entity(lc.ol.dH(), BuildEntity40);

            modelBuilder.Entity(lc.ol.Gh(), BuildEntity41);

            modelBuilder.Entity(lc.ol.gj(), BuildEntity42);

            modelBuilder.Entity(lc.ol.gK(), BuildEntity43);

            modelBuilder.Entity(lc.ol.Gt(), BuildEntity44);

            modelBuilder.Entity(lc.ol.GU(), BuildEntity45);

            modelBuilder.Entity(lc.ol.Gu(), BuildEntity46);

            modelBuilder.Entity(lc.ol.GV(), BuildEntity47);

            modelBuilder.Entity(lc.ol.gn(), BuildEntity48);

            modelBuilder.Entity(lc.ol.Gz(), BuildEntity49);

            modelBuilder.Entity(lc.ol.GI(), BuildEntity50);

            modelBuilder.Entity(lc.ol.gA(), BuildEntity51);

            modelBuilder.Entity(lc.ol.dh(), BuildEntity52);

            modelBuilder.Entity(lc.ol.fl(), BuildEntity53);

            modelBuilder.Entity(lc.ol.Fp(), BuildEntity54);

            modelBuilder.Entity(lc.ol.FQ(), BuildEntity55);

            modelBuilder.Entity(lc.ol.dI(), BuildEntity56);

            modelBuilder.Entity(lc.ol.di(), BuildEntity57);

            modelBuilder.Entity(lc.ol.FE(), BuildEntity58);

            modelBuilder.Entity(lc.ol.dV(), BuildEntity59);

            modelBuilder.Entity(lc.ol.HJ(), BuildEntity60);

            modelBuilder.Entity(lc.ol.dJ(), BuildEntity61);

            modelBuilder.Entity(lc.ol.dj(), BuildEntity62);

            modelBuilder.Entity(lc.ol.Gi(), BuildEntity63);

            // This is the last call in the run of 64 distinct lc.ol methods. From the next call
            // on, every name method has already been used at least once above.
            modelBuilder.Entity(lc.ol.gD(), BuildEntity64);

            // lc.ol.eS was also called for BuildEntity1. When both calls yield the same name,
            // BuildEntity65 configures that existing entity type instead of adding another, and it
            // sees whatever BuildEntity1 set up. This second run of 44 calls visits its names in
            // the same relative order as their first calls.
            modelBuilder.Entity(lc.ol.eS(), BuildEntity65);

            modelBuilder.Entity(lc.ol.Gg(), BuildEntity66);

            modelBuilder.Entity(lc.ol.dB(), BuildEntity67);

            modelBuilder.Entity(lc.ol.@do(), BuildEntity68);

            modelBuilder.Entity(lc.ol.ex(), BuildEntity69);

            modelBuilder.Entity(lc.ol.fY(), BuildEntity70);

            modelBuilder.Entity(lc.ol.Fd(), BuildEntity71);

            modelBuilder.Entity(lc.ol.dC(), BuildEntity72);

            modelBuilder.Entity(lc.ol.Fv(), BuildEntity73);

            modelBuilder.Entity(lc.ol.dc(), BuildEntity74);

            modelBuilder.Entity(lc.ol.FN(), BuildEntity75);

            modelBuilder.Entity(lc.ol.dD(), BuildEntity76);

            modelBuilder.Entity(lc.ol.dd(), BuildEntity77);

            modelBuilder.Entity(lc.ol.fA(), BuildEntity78);

            modelBuilder.Entity(lc.ol.dx(), BuildEntity79);

            modelBuilder.Entity(lc.ol.Ex(), BuildEntity80);

            modelBuilder.Entity(lc.ol.Hd(), BuildEntity81);

            modelBuilder.Entity(lc.ol.dE(), BuildEntity82);

            modelBuilder.Entity(lc.ol.de(), BuildEntity83);

            modelBuilder.Entity(lc.ol.fL(), BuildEntity84);

            modelBuilder.Entity(lc.ol.dF(), BuildEntity85);

            modelBuilder.Entity(lc.ol.fv(), BuildEntity86);

            modelBuilder.Entity(lc.ol.df(), BuildEntity87);

            modelBuilder.Entity(lc.ol.dG(), BuildEntity88);

            modelBuilder.Entity(lc.ol.EQ(), BuildEntity89);

            modelBuilder.Entity(lc.ol.dg(), BuildEntity90);

            modelBuilder.Entity(lc.ol.dH(), BuildEntity91);

            modelBuilder.Entity(lc.ol.Gh(), BuildEntity92);

            modelBuilder.Entity(lc.ol.gj(), BuildEntity93);

            modelBuilder.Entity(lc.ol.gK(), BuildEntity94);

            modelBuilder.Entity(lc.ol.Gt(), BuildEntity95);

            modelBuilder.Entity(lc.ol.GU(), BuildEntity96);

            modelBuilder.Entity(lc.ol.Gu(), BuildEntity97);

            modelBuilder.Entity(lc.ol.GV(), BuildEntity98);

            modelBuilder.Entity(lc.ol.gn(), BuildEntity99);

            modelBuilder.Entity(lc.ol.Gz(), BuildEntity100);

            modelBuilder.Entity(lc.ol.gA(), BuildEntity101);

            // FQ, dI, FE, dV, HJ, dJ and gD each appear here for the second time. Reordering these
            // calls would change which configuration each callback finds already applied to those
            // entity types.
            modelBuilder.Entity(lc.ol.FQ(), BuildEntity102);

            modelBuilder.Entity(lc.ol.dI(), BuildEntity103);

            modelBuilder.Entity(lc.ol.FE(), BuildEntity104);

            modelBuilder.Entity(lc.ol.dV(), BuildEntity105);

            modelBuilder.Entity(lc.ol.HJ(), BuildEntity106);

            modelBuilder.Entity(lc.ol.dJ(), BuildEntity107);

            modelBuilder.Entity(lc.ol.gD(), BuildEntity108);

            // lc.ol.GH was last used with BuildEntity3. Several calls below reuse a method for the
            // third time: dB, ex, dc, dE, dG, Gh, gj, Gt and GV. This run also keeps the relative
            // order of the first 64 calls.
            modelBuilder.Entity(lc.ol.GH(), BuildEntity109);

            modelBuilder.Entity(lc.ol.dB(), BuildEntity110);

            modelBuilder.Entity(lc.ol.ex(), BuildEntity111);

            modelBuilder.Entity(lc.ol.db(), BuildEntity112);

            modelBuilder.Entity(lc.ol.FW(), BuildEntity113);

            modelBuilder.Entity(lc.ol.dc(), BuildEntity114);

            modelBuilder.Entity(lc.ol.Fz(), BuildEntity115);

            modelBuilder.Entity(lc.ol.dE(), BuildEntity116);

            modelBuilder.Entity(lc.ol.dG(), BuildEntity117);

            modelBuilder.Entity(lc.ol.Gh(), BuildEntity118);

            modelBuilder.Entity(lc.ol.gj(), BuildEntity119);

            modelBuilder.Entity(lc.ol.Gt(), BuildEntity120);

            modelBuilder.Entity(lc.ol.GV(), BuildEntity121);

            modelBuilder.Entity(lc.ol.fl(), BuildEntity122);

            modelBuilder.Entity(lc.ol.Fp(), BuildEntity123);

            modelBuilder.Entity(lc.ol.di(), BuildEntity124);

            // lc.ol.dj was first used for BuildEntity62, so BuildEntity125 runs after both earlier
            // callbacks for any entity that shares that name. Configuration added after this call
            // leaves what every earlier callback saw unchanged, while configuration inserted above
            // it changes what later callbacks see.
            modelBuilder.Entity(lc.ol.dj(), BuildEntity125);
        }
    }
}
